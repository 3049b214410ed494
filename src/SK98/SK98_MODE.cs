/*
 * Command codes for SK98 packets: CRC queries at 0xc1 to 0xc5, settings codes from 0 to 13 and
 * control codes from 0xb1 up, plus the connection and power mode values.
 */
namespace RenraDex.Keyboard.SK98
{
    #region MASTER_CMD
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xc1,
        KEY_M2_CRC = 0xc2,
        ME_CRC = 0xc5,

        DRIVER_INIT = 0,
        SLAVE_INIT,

        DEV = 2,
        KEY_LAYER=12,

        KEY = 3,
        KEY_SEQ = 4,

        MB = 5,
        MB_EQ = 6,

        MA = 7,

        MT = 8,
        ME = 9,
        ME_SEQ = 10,
        MC = 11,

        INDICATOR = 13,

        BAT = 0xb1,

        HOOK_OP = 0xe1,
        HOOK_ED = 0xe2,

        DRIVER_OP = 0xf1,
        DRIVER_ED = 0xf2,
        FN_OP = 0xf3,
        FN_ED = 0xf4,
        PLAY_NEXT = 0xf5,
        PLAY_PREVIOUS = 0xf6,
        PLAY_PAUSE = 0xf7,

        SAVE_END = 0xfe,

        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xdd,



    };
    #endregion

    #region 构造体
    public enum conn_mode_t
    {
        USB_MODE = 0x0f,

        BLE_MODE1 = 0,

        BLE_MODE2,
    };
    /// <summary>
    /// POWER_MODE_BIT equals LOW_POWER_MODE, so value &amp; 0x10 gives 0x10 for low power or 0x00
    /// for high power. POWER_INVALID 0xF0 also has that bit set, so compare it before masking, or
    /// it reads as low power.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10,
    };

    #endregion
}
