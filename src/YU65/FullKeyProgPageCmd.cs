/*
 * Commands for the full key prog page: choose mod, prog or media, reset or lock an entry, selector
 * return, import, export and close.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum FullKeyProgPageCmd : int
    {
        OPEN = 16,
        MOD = 17,
        PROG = 18,
        MEDIA = 19,
        RESET = 21,                     //重置该项
        LOCK = 22,                      //锁定该项
        SELECTOR_RETURN = 23,           //Selector返回
        IMPORT = 24,
        EXPORT = 25,
        SUB_CLOSE = 29, // 发送关闭所有子界面
        SUB_CLOSE_OVER = 30,    // 发送关闭所有子界面完成
        CLOSE = 31,    // 关闭
    }

}
