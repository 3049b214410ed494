/*
 * Enums and structs only, with no methods. It has command codes (MASTER_CMD, HEAD_CMD, and page
 * enums that open at 0x10 and close at 0x1F) and *_INDEX enums that number positions, mostly
 * starting with PACK_HEAD 0 and MASTER 1. Index values follow the declared field order of the
 * matching structs, and each ushort field takes two values.
 */
namespace RenraDex.Keyboard.Pro84
{
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,
    }

    /// <summary>
    /// KEY_LAYER1_ACTIVE, LAYER_KEY_ROW and LAYER_KEY_COL (3 to 5) follow the field order of
    /// layer_key_t.
    /// </summary>
    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        KEY_LAYER,
        KEY_LAYER1_ACTIVE,
        LAYER_KEY_ROW,
        LAYER_KEY_COL,
    }

    /// <summary>
    /// No two names share a value and each value fits in one byte, but the declaration order is not
    /// numeric.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xC1,
        KEY_M2_CRC = 0xC2,
        ME_CRC = 0xC5,

        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,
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
        BAT = 0xB1,
        HOOK_OP = 0xE1,
        HOOK_ED = 0xE2,
        DRIVER_OP = 0xF1,
        DRIVER_ED = 0xF2,
        FN_OP = 0XF3,
        FN_ED = 0xF4,
        PLAY_NEXT = 0xF5,
        PLAY_PREVIOUS = 0xF6,
        PLAY_PAUSE = 0xF7,
        SAVE_END = 0xFE,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0XDD,
    }

    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        /// <summary>
        /// 0x10 is a single bit, so masking with it separates HIGH_POWER_MODE (0x00) from
        /// LOW_POWER_MODE. POWER_INVALID 0xF0 also masks to 0x10.
        /// </summary>
        POWER_MODE_BIT = LOW_POWER_MODE,
    }

    /// <summary>
    /// These values use only the low nibble and power_mode_t uses the high nibble, so
    /// LOW_POWER_MODE | BLE_MODE2 packs into 0x11.
    /// </summary>
    public enum conn_mode_t
    {
        USB_MODE = 0x0F,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01,
    }

    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,
        MOD = 0X11,
        PROG = 0X12,
        MEDIA = 0x13,
        RESET = 0x15,
        LOCK = 0x16,
        SELECTOR_RETURN = 0x17,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }

    /// <summary>
    /// KEY_TYPE, KEY_STEP and MEIDA_BYTE all equal 6, where three overlapping layouts start.
    /// ToString or Enum.GetName cannot tell shared values apart.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        KEY_CMD_TYPE,
        KEY_ROW,
        KEY_COL,
        KEY_MODE,
        KEY_TYPE,
        DES_ROW,
        DES_COL,
        DES_MOUSE_BUTTON,
        DES_MOUSE_X,
        DES_MOUSE_Y = 12,
        DES_MOUSE_WHEEL = 14,
        MODE,
        KEY_HOT_INTERVAL,
        KEY_STEP = 6,
        KEY_IS_ROLL = 8,
        PROG_NULL,
        KEY_ROLL_DELAY,

        MEIDA_BYTE = 6,
        MEIDA_DATA,
        MEIDA_UP_CLEAR,
        MEIDA_NULL,

        KEY_ALL_STEP = 18,
    }

    /// <summary>
    /// Each value is a different single bit.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0X04,
        MASTER_PROC = 0x08,
    }

    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        /// <summary>
        /// An array is a reference type, so copies of this struct share one KeyStruct grid, and the
        /// field is null by default.
        /// </summary>
        public KeyStruct[,] key;
    }

    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
        public MediaKeyStruct media;
    }

    /// <summary>
    /// Counting each ushort as two bytes, every field up to mtGradientSpeed sits two below its
    /// DEV_INDEX value: devMode 0 → 2, meArgbSpeed 8 → 10, mtGradientSpeed 13 → 15.
    /// </summary>
    public struct DevCfg
    {
        public byte devMode;
        public byte keyMemNum;
        public byte bright;
        public byte nullC;
        public byte circleBright;
        public byte circleSync;
        public byte multiPlexConfig;
        public byte keyDelay;
        public ushort meArgbSpeed;
        public ushort meSpreadSpeed;
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;
        public byte syncActiveMode;
        public byte nullA;
    }

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 0x02,
    }

    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0X11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,

        CLOSE = 0x1F,
    }

    public enum DEV_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        DEV_MODE,
        KEY_MEM_NUM,
        BRIGHT,
        MC_BRIGHT = 6,
        MC_IS_SYNC,
        MULTIPLEX_CONFIG,
        KEY_DELAY,
        ME_ARGB_SPEED,
        ME_SPREAD_SPEED = 12,
        MT_BREATH_SPEED = 14,
        MT_GRADIENT_SPEED = 15,
        FN_MB_MODE = 17,
        FN_MC_MODE = 19,
    }

    /// <summary>
    /// Positions 0 to 7 line up with INIT_INDEX. KEY_COL comes before KEY_ROW here, the reverse of
    /// KEY_PROG_INDEX.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        MODE,
        ALL_PACK_CNT,
        CUR_PACK_NUM = 5,
        LAST_PACK_STEP = 7,
        KEY_COL,
        KEY_ROW,
        ALL_STEP = 10,
        STEP_INTERVAL = 12,
        STEP_TYPE = 16,
        STEP_COL,
        STEP_ROW,
        /// <summary>
        /// STEP_MOUSE is 17, the same value as STEP_COL.
        /// </summary>
        STEP_MOUSE = 17,
        STEP_STATUS = 19,
    }

    public enum NaviPageCMD
    {
        NULL = 0,
        OPEN = 0x10,
        KEY_PROG = 0x11,
        MIX_BUTTOM = 0x12,
        MIX_ATTACH = 0x13,
        MIX_TOP = 0x14,
        MIX_ENTER = 0x15,
        MIX_CIRCLE = 0x16,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,

        /// <summary>
        /// FACTORY_RESET and IAP_MODE use the same numbers, 0xCC and 0xDD, as the MASTER_CMD
        /// members of those names.
        /// </summary>
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0XDD,
        LANGUAGE = 0xfd,
        ABOUT = 0xfe,
        TEST = 0xff,
    }

    public enum AboutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
}
