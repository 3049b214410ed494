/*
 * Navigation codes: sub-pages 0x11 to 0x17, ending with COMBO_KEY_PROG, and closes at 0x1D to
 * 0x1F.
 */
namespace RenraDex.Keyboard.MixSe64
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
        COMBO_KEY_PROG,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,

        /// <summary>
        /// Sits apart from the 0x10–0x1F page range, like the reset, IAP and about codes below it.
        /// </summary>
        SETTING = 0xAA,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,

        LANGUAGE = 0xFD,
        ABOUT = 0xFE,
        TEST = 0xFF
    }
}
