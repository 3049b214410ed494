/*
 * Navigation codes: sub-pages 0x11 to 0x16 after OPEN and closes at 0x1D to 0x1F. FACTORY_RESET
 * and IAP_MODE equal their MASTER_CMD values, 0xCC and 0xDD.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum NaviPageCMD
    {
        NULL = 0,

        OPEN = 0x10,
        KEY_PROG,
        MIX_BUTTOM,
        MIX_ATTACH,
        MIX_TOP,
        MIX_ENTER,
        MIX_CIRCLE,
        G24_ID = 0x30,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,

        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,

        LANGUAGE = 0xFD,
        ABOUT = 0xFE,
        TEST = 0xFF
    }
}
