/*
 * Commands for the combo key prog page. Import and export sit at 32 and 33, above close.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum ComboKeyProgPageCmd : int
    {
        OPEN = 16,
        ADD = 17,
        DEL = 18,
        SAVE = 20,
        CLEAR = 21,
        CHANGE = 22,
        SELECTOR_OPEN = 27,     //打开Selector
        SELECTOR_RETURN = 28,   //Selector返回
        SUB_CLOSE = 29, // 发送关闭所有子界面
        SUB_CLOSE_OVER = 30,    // 发送关闭所有子界面完成
        CLOSE = 31,    // 关闭
        IMPORT = 32,
        EXPORT = 33,
    }
}
