/*
 * Commands for the associate page: add, apply, delete, clear, reorder entries, selector open and
 * return, and closing sub-pages.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum MB_AssociatePageCmd : int
    {
        OPEN = 16,
        ADD = 17,
        APPLAY = 18,
        DELETE = 20,
        CLEAR = 21,
        MOVE_UP = 22, // 上移
        MOVE_DOWN = 23, // 下移
        SELECTOR_OPEN = 27,     //打开Selector
        SELECTOR_RETURN = 28,   //Selector返回
        SUB_CLOSE = 29, // 发送关闭所有子界面
        SUB_CLOSE_OVER = 30,    // 发送关闭所有子界面完成
        CLOSE = 31,    // 关闭
    }
}
