namespace RenraDex.Keyboard.LT64
{
    public enum ASSOCIATE_CMD_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        IS_FORCE_SET = 2,
        ASSOCIATE_MODE = 3,
    }

    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID = 0x11,
        LAG_TEST = 0x12,
        CLOSE = 0x1f,
    }

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2,
    }

    public enum CBKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x08,
    }

    /// <summary>
    /// This header is 8 bytes, matching CBKP_OFFSET. key_cnt gives how many entries of the key
    /// array are in use.
    /// </summary>
    public struct CBKProgStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;
        public CBKStruct[] key;
    }

    /// <summary>
    /// Header-only variant: the same 8 bytes, with the pad byte read as an enable flag.
    /// </summary>
    public struct CBKProgStruct111
    {
        public uint crc_value;
        public ushort allStep;
        public byte is_enabled;
        public byte key_cnt;
    }

    /// <summary>
    /// One combo entry. Each trig_key_row word is a bitmask over the columns of rows 0 to 4, naming
    /// the keys that make up the combo.
    /// </summary>
    public struct CBKStruct
    {
        public byte is_actived;
        public byte mode;
        public MediaKeyStruct media;
        public uint trig_key_row0;
        public uint trig_key_row1;
        public uint trig_key_row2;
        public uint trig_key_row3;
        public uint trig_key_row4;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    public enum CBKTrigPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLEAR = 0x18,
        NEXT = 0x19,
        MOD = 0x1A,
        PROG = 0x1B,
        MEDIA = 0x1C,
        SELECTOR_RETURN = 0x1d,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// Offsets in a combo-key packet. TRIG and MODE are both 8, and the mod, prog and media groups
    /// reuse offsets from 9, so CMD decides which layout applies.
    /// </summary>
    public enum CBK_CFG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        CMD = 2,
        ALL_STEP = 3,
        CNT = 5,
        NUM = 6,
        ACTIVED = 7,
        TRIG = 8,

        MODE = 8,
        //for mod prog
        MOD_TYPE = 9,
        MOD_DES_ROW = 10,
        MOD_DES_COL = 11,
        /// <summary>
        /// The mouse fields overlap the key row and column at 10 and 11; the mod type decides which
        /// reading is meant.
        /// </summary>
        MOD_DES_MOUSE_BUTTON = 10,
        MOD_DES_MOUSE_X = 11,
        MOD_DES_MOUSE_Y = 13,
        MOD_DES_MOUSE_WHEEL = 15,
        MOD_MODE = 16,
        MOD_HOT_INTERVAL = 17,

        //for prog key prog
        PROG_STEP = 9,
        PROG_IS_ROLL = 11,
        KEY_IS_COMBO_MODE = 12,
        PROG_ROLL_DELAY = 13,

        //for media key prog
        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11,
    }

    /// <summary>
    /// IMPORT_START, IMPORT and IMPORT_GET are the commands for moving combo lists to and from the
    /// device in several steps.
    /// </summary>
    public enum CBK_CMD
    {
        CBK_TRIG1_SET = 0x01,
        CBK_TRIG2_SET = 0x02,
        CBK_SET = 0x03,
        CBK_REMOVE = 0x04,
        CBK_IMPORT = 0x05,
        CBK_IMPORT_START = 0x06,
        CBK_IMPORT_GET = 0x07,
        CBK_CLEAR = 0x08,
    }

    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3,
    }

    public enum ComboKeyProgPageCmd
    {
        OPEN = 0x10,
        ADD = 0x11,
        DEL = 0x12,
        SAVE = 0x14,
        CLEAR = 0x15,
        CHANGE = 0x16,

        SELECTOR_OPEN = 0x1B,
        SELECTOR_RETURN = 0x1C,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1f,

        IMPORT = 0x20,
        EXPORT = 0x21,
    }

    public enum DEV_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,

        DEV_MODE = 2,
        KEY_MEM_NUM = 3,
        BRIGHT = 4,
        LIGHT_MODE = 5,
        MC_BRIGHT = 6,
        MC_IS_SYNC = 7,
        MULTIPLEX_CONFIG = 8,
        KEY_DELAY = 9,
        ME_ARGB_SPEED = 10,
        ME_SPREAD_SPEED = 12,
        MT_BREATH_SPEED = 14,
        MT_GRADIENT_SPEED = 15,
        MULTIPLEX_CONFIG2 = 16,
        MULTIPLEX_CONFIG3 = 17,
        FN_MB_MODE = 18,
        FN_MC_MODE = 19,
    }

    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM = 2,
        DI_ROM_VER = 8,
    }

    /// <summary>
    /// Matches the LT64 DEV_INDEX order, where the two bytes after the speeds are the extra
    /// multiplex configs instead of a sync flag.
    /// </summary>
    public struct DevCfg
    {
        public byte devPlexConfig;
        public byte keyMemNum;
        public byte bright;
        public byte light_mode;
        public byte circleBright;
        public byte circleSync;
        public byte multiPlexConfig;
        public byte keyDelay;
        public ushort meArgbSpeed;
        public ushort meSpreadSpeed;
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;
        public byte multiPlexConfig2;
        public byte multiPlexConfig3;
    }

    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 2,

        FC_MB_ACTIVE = 3,
        FC_MB_MODE = 4,
        FC_EQ_STREAM_SPEED = 5,
        FC_EQ_SPEC_SPEED = 7,
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN = 10,
        FC_EQ_SPEC_GAIN = 11,

        FC_LIGHT_SYNC_ACTIVE = 17,

        FC_ROM_VERSION = 18,
    }

    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x08,
    }

    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,
        MOD = 0x11,
        PROG = 0x12,
        MEDIA = 0x13,
        RESET = 0x15,
        LOCK = 0x16,
        SELECTOR_RETURN = 0x17,
        IMPORT = 0x18,
        EXPORT = 0x19,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1f,
    }

    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    }

    /// <summary>
    /// Three pad bytes, then the channel byte and a 4-byte address, 8 bytes in all.
    /// </summary>
    public struct G24_Config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public uint addr;
    }

    public enum G24_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        CHANNEL = 2,
    }

    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08,

        /// <summary>
        /// This head value is defined only for LT64; the other models stop at MASTER_PROC.
        /// </summary>
        FAST_INFO = 0x10,
    }
}
