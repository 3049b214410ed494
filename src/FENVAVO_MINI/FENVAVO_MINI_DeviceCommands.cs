/*
 * Fixes the numeric codes and byte offsets of FENVAVO_MINI device packets. Every *_INDEX enum here
 * puts PACK_HEAD at offset 0 and MASTER at offset 1, so payload fields start at 2, and a
 * multi-byte field leaves a gap as wide as itself before the next offset. DevCfg holds the
 * settings that DEV_INDEX positions, in the same order. Values repeat across enums, as 0xFE does
 * for INIT_END and SAVE_END, so a byte's meaning depends on which enum its slot is read with.
 */
namespace RenraDex.Keyboard.FENVAVO_MINI
{
    /* FAST_CONNECTION */
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08
    }

    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 0x02,
        FC_MB_ACTIVE = 0x03,
        FC_MB_MODE = 0x04,
        FC_EQ_STREAM_SPEED = 0x05,
        FC_EQ_SPEC_SPEED = 0x07,
        FC_EQ_SPEC_COUNT = 0x09,
        FC_EQ_MAIN_GAIN = 0x0a,
        FC_EQ_SPEC_GAIN = 0x0b,
        FC_LIGHT_SYNC_ACTIVE = 0x11,
        FC_ROM_VERSION = 0x12
    }
    /* INIT  */
    /*
     * INIT
     * |     INIT_HEAD  |  MASTER  | INIT_MODE | INIT_ALLPACK_CNT | INIT_CURPACK_CNT | INIT_LAST_PACK_SIZE |   INIT_DATA  | CRC  |
     *    
     *
     * EEPROM
     * |   eepromCrc   | eeprom.wr | eeprom.err1 | eeprom.err2 | display |
    */

    public enum INIT_INDEX
    {
        /// <summary>
        /// Offsets follow the table above: each pack counter is two bytes (3–4 and 5–6),
        /// INIT_LAST_PACK_SIZE is one byte at 7, and data starts at 8.
        /// </summary>
        PACK_HEAD = 0,
        MASTER = 1,
        INIT_MODE = 2,
        INIT_ALL_PACK_CNT = 3,
        INIT_CUR_PACK_CNT = 5,
        INIT_LAST_PACK_SIZE = 7,
        INIT_DATA = 8
    }

    public enum INIT_CMD
    {
        INIT_START = 0x00,
        DEV_INFO = 0xF0,
        DEV_INIT = 0x01,
        INIT_END = 0xFE,
        DRIVER_SLAVE_TEST = 0xEE
    }

    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0x00,
        MT_INIT_CMD = 0x01,
        ME_INIT_CMD = 0x02,
        MEC_SEQ_INIT_CMD = 0x03,
        EQ_INIT_CMD = 0x04
    }

    /*************************
     * G24 id
    */

    public enum G24ID_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        G24_ID = 2,
        G24_CHANNEL = 6
    }

    /// <summary>
    /// Field order matches DEV_INDEX. Each field's packet offset is its position in this struct
    /// plus the two header bytes: bright at 0 lands on BRIGHT 2, and breath_speed at 6 lands on
    /// MT_BREAETH_SPEED 8.
    /// </summary>
    public struct DevCfg
    {
        public byte bright;
        public byte dev_mode;
        public byte buttom_actived;
        public byte enter_actived;
        public byte top_actived;
        public byte sync_actived;
        public ushort breath_speed;
        public ushort gradient_speed;
        private byte nullA;
        private byte reverve;
    }

    public enum DEV_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        BRIGHT = 2,
        DEV_MODE = 3,
        BUTTOM_ACTIVED = 4,
        ENTER_ACTIVED = 5,
        TOP_ACTIVED = 6,
        SYNC_ACTIVED = 7,
        MT_BREAETH_SPEED = 8,
        MT_GRADIENT_SPEED = 10
    }

    #region media

    public enum power_mode_t
    {
        POWER_INVALID = 0xf0,
        HIGH_POWER_MODE = 0x00,
        /// <summary>
        /// LOW_POWER_MODE is defined as POWER_MODE_BIT, so both equal 0x10 and a switch cannot list
        /// them as separate case labels.
        /// </summary>
        LOW_POWER_MODE = POWER_MODE_BIT,
        POWER_MODE_BIT = 0x10
    }

    public enum conn_mode_t
    {
        USB_MODE = 0x0f,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01
    }

    #endregion

    /*********************************
     * CRC
    */


    public enum MASTER_CMD
    {
        /// <summary>
        /// From here, codes 0x00 through 0x0F are each used exactly once, not in numeric order; the
        /// groups after them sit at 0xB1 and above.
        /// </summary>
        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,
        G24_ID = 0x0F,

        DEV = 0x02,
        KEY_LAYER = 0x0C,
        KEY = 0x03,
        KEY_SEQ = 0x04,
        MB = 0x05,
        MB_EQ = 0x06,
        MA = 0x07,
        MT = 0x08,
        ME = 0x09,
        ME_SEQ = 0x0A,
        MC = 0x0B,
        INDICATOR = 0x0D,
        ME_HOOK = 0x0E,

        KEY_M1_CRC = 0xC1,
        KEY_M2_CRC = 0xC2,
        ME_CRC = 0xC5,

        HOOK_OP = 0xE1,
        HOOK_ED = 0xE2,

        DRIVER_OP = 0xF1,
        DRIVER_ED = 0xF2,

        FN_OP = 0xF3,
        FN_ED = 0xF4,

        SAVE_END = 0xFE,

        /* maintenence */
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        BAT = 0xB1,

        /* media */
       PLAY_NEXT = 0xF5,
       PLAY_PREVIOUS = 0xF6,
       PLAY_PAUSE = 0xF7
    }

    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3
    }

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2
    }
}
