/*
 * Navigation codes for the pages. 17 to 23 open the editing pages, and values from 170 up select
 * settings, factory reset, IAP mode, language, about and test.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum NaviPageCMD : int
    {
        NULL = 0,
        OPEN = 16,
        KEY_PROG = 17,
        MIX_BUTTOM = 18,
        MIX_ATTACH  = 19,
        MIX_TOP    = 20,
        MIX_ENTER = 21,
        MIX_CIRCLE = 22,
        COMBO_KEY_PROG = 23,
        SUB_CLOSE = 29,
        SUB_CLOSE_OVER = 30,
        CLOSE = 31,    // 关闭
        SETTING = 170,

        FACTORY_RESET = 204, // 恢复出厂
        IAP_MODE = 221,      // IAP模式
        LANGUAGE = 253,
        ABOUT = 254,
        TEST = 255,               // 测试
    }
}
