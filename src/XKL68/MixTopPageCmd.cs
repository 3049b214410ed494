/*
 * Page commands for the MT page: effect sub-pages, import, export, reset, selector return and
 * close.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MixTopPageCmd : int
    {
        OPEN = 16,
        NORMALLY = 17,
        BREATH = 18,
        GRADIENT = 19,
        IMPORT = 24,
        EXPORT = 25,
        RESET = 27,
        SELECTOR_RETURN = 28,
        SUB_CLOSE = 29, // 发送关闭所有子界面
        SUB_CLOSE_OVER = 30,    // 发送关闭所有子界面完成
        CLOSE = 31,    // 关闭
    }
}
