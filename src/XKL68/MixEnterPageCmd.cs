/*
 * Page commands for the enter page: sub-page modes, import, export, reset, lock, selector return
 * and close.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MixEnterPageCmd : int
    {
        OPEN = 16,
        SINGLE = 17,
        AREA = 18,
        LAZER = 19,
        RIPPLE = 20,
        PROG = 21,
        IMPORT = 24,
        EXPORT = 25,
        RESET = 26,
        LOCK = 27,
        SELECTOR_RETURN = 28,
        SUB_CLOSE = 29, // 发送关闭所有子界面
        SUB_CLOSE_OVER = 30,    // 发送关闭所有子界面完成
        CLOSE = 31,    // 关闭
    }
}
