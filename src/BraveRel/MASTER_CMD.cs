/*
 * Master command codes. The CRC codes 193, 194 and 197 match those in INIT_CMD, and FACTORY_RESET
 * (0xCC) and IAP_MODE (0xDD) match NaviPageCMD.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 193,
        KEY_M2_CRC = 194,
        ME_CRC = 197,

        DRIVER_INIT = 0,
        SLAVE_INIT,

        G24_ID = 0x0F,
        DEV = 2,
        KEY_LAYER = 12,
        /// <summary>
        /// Counts on implicitly: KEY_SEQ 4, MB 5, MB_EQ 6, MA 7, MT 8, ME 9, ME_SEQ 10, MC 11,
        /// which differs from INIT_CMD.
        /// </summary>
        KEY = 3,
        KEY_SEQ,
        MB,
        MB_EQ,
        MA,
        MT,
        ME,
        ME_SEQ,
        MC,
        INDICATOR = 13,

        /// <summary>
        /// Follows INDICATOR, so its value is 14.
        /// </summary>
        ME_HOOK,

        BAT = 177,

        HOOK_OP = 225,
        HOOK_ED,

        DRIVER_OP = 241,
        DRIVER_ED,
        FN_OP = 243,
        FN_ED,

        PLAY_NEXT = 245,
        PLAY_PREVIOUS,
        PLAY_PAUSE,

        FACTORY_RESET = 0xCC,
        IAP_MODE = 221,
    }
}
