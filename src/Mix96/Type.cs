/*
 * Declares the Mix96 value types: command, page, mode and index enums like those in Mix64, plus
 * enums for init, master commands, CRC and battery, and structs for device config and combo-key
 * programs. Types repeated from Mix64, such as MB_Eq and MB_INDEX, are separate types here because
 * the namespace differs, so they are not interchangeable without conversion. Several index enums
 * line up with struct layouts: DEV_INDEX follows DevCfg offset by two, and FAST_CONN_CMD_INDEX
 * follows MB_Eq offset by three.
 */
namespace RenraDex.Keyboard.Mix96
{
    public enum ASSOCIATE_CMD_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        IS_FORCE_SET = 2,
        ASSOCIATE_MODE = 3
    }

    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID = 17,
        CLOSE = 31
    }
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2
    }
    /// <summary>
    /// 8 equals the bytes CBKProgStruct holds before key: crc_value (4), allStep (2), nullA (1) and
    /// key_cnt (1).
    /// </summary>
    public enum CBKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8
    }
    /// <summary>
    /// key is an array reference, so default(CBKProgStruct) holds null there. key_cnt is a byte and
    /// cannot exceed 255.
    /// </summary>
    public struct CBKProgStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;
        public CBKStructR6[] key;
    }
    /// <summary>
    /// It has the same leading eight bytes as CBKProgStruct, with is_enabled where that struct has
    /// nullA, and no key array.
    /// </summary>
    public struct CBKProgStruct111
    {
        public uint crc_value;
        public ushort allStep;
        public byte is_enabled;
        public byte key_cnt;
    }
    /// <summary>
    /// Each of trig_key_row0 to trig_key_row5 is a 32-bit uint. Every entry holds media, mod and
    /// prog side by side, whatever value mode has.
    /// </summary>
    public struct CBKStructR6
    {
        public byte is_actived;
        public byte mode;
        public MediaKeyStruct media;
        public uint trig_key_row0;
        public uint trig_key_row1;
        public uint trig_key_row2;
        public uint trig_key_row3;
        public uint trig_key_row4;
        public uint trig_key_row5;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    /// <summary>
    /// The implicit values are CANCEL_DELAY 23, CLEAR 24, NEXT 25, MOD 26, PROG 27, MEDIA 28 and
    /// SELECTOR_RETURN 29. CLOSE stays at 31, and 30 has no name.
    /// </summary>
    public enum CBKTrigPageCmd
    {
        OPEN = 16,
        SAVE,
        RECORD,
        COMPLETE,
        APPLY_DELAY = 22,
        CANCEL_DELAY,
        CLEAR,
        NEXT,
        MOD,
        PROG,
        MEDIA,
        SELECTOR_RETURN,
        CLOSE = 31
    }
    /// <summary>
    /// Many values are shared: 8 is TRIG and MODE; 9 is MOD_TYPE, PROG_STEP and MEIDA_BYTE; 10 is
    /// MOD_DES_ROW, MOD_DES_MOUSE_BUTTON and MEIDA_DATA; 11 is MOD_DES_COL, MOD_DES_MOUSE_X,
    /// PROG_IS_ROLL and MEIDA_UP_CLEAR. Enum.ToString on any of these values may return any of its
    /// names.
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
        MOD_TYPE = 9,
        MOD_DES_ROW = 10,
        MOD_DES_COL = 11,
        MOD_DES_MOUSE_BUTTON = 10,
        MOD_DES_MOUSE_X = 11,
        MOD_DES_MOUSE_Y = 13,
        MOD_DES_MOUSE_WHEEL = 15,
        MOD_MODE = 16,
        MOD_HOT_INTERVAL = 17,
        PROG_STEP = 9,
        PROG_IS_ROLL = 11,
        PROG_NULL = 12,
        PROG_ROLL_DELAY = 13,
        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11
    }

    /// <summary>
    /// The implicit values run from 1 to 8, with CBK_CLEAR at 8.
    /// </summary>
    public enum CBK_CMD
    {
        CBK_TRIG1_SET = 1,
        CBK_TRIG2_SET,
        CBK_SET,
        CBK_REMOVE,
        CBK_IMPORT,
        CBK_IMPORT_START,
        CBK_IMPORT_GET,
        CBK_CLEAR
    }
    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3
    }

    /// <summary>
    /// DEL is 18 implicitly, CHANGE is 22 and SELECTOR_RETURN is 28, while 19 and 23 to 26 have no
    /// name. IMPORT and EXPORT, at 32 and 33, lie above CLOSE = 31.
    /// </summary>
    public enum ComboKeyProgPageCmd
    {
        OPEN = 16,
        ADD,
        DEL,
        SAVE=20,
        CLEAR,
        CHANGE,
        SELECTOR_OPEN=27,
        SELECTOR_RETURN,
        SUB_CLOSE = 29,
        SUB_CLOSE_OVER = 30,
        CLOSE = 31,
        IMPORT = 32,
        EXPORT = 33
    }

    /// <summary>
    /// From DEV_MODE to MULTIPLEX_CONFIG3, each value is the sequential offset of the DevCfg field
    /// in the same position plus two. For example, meArgbSpeed at offset 8 gives ME_ARGB_SPEED =
    /// 10. FN_MB_MODE and FN_MC_MODE, at 18 and 19, have no DevCfg field.
    /// </summary>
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
        /// <summary>
        /// MIX背光模式和灯圈亮度设置的FN功能开关
        /// </summary>
        FN_MB_MODE = 18,
        FN_MC_MODE = 19
    }

    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM = 2,
        DI_ROM_VER = 8
    }
    /// <summary>
    /// It takes sixteen bytes under sequential layout: eight single bytes at 0 to 7, meArgbSpeed at
    /// 8, meSpreadSpeed at 10, then four bytes at 12 to 15.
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

    /// <summary>
    /// FC_EQ_STREAM_SPEED through FC_EQ_SPEC_GAIN are MB_Eq offsets plus three: stream_speed 2 to
    /// 5, spec_speed 4 to 7, spec_count 6 to 9, main_gain 7 to 10 and spec_gain1 8 to 11. The six
    /// gains fill 11 to 16, and FC_LIGHT_SYNC_ACTIVE follows at 17.
    /// </summary>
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
        FC_ROM_VERSION = 18
    }

    /// <summary>
    /// 8 equals the size of FullKeyProgStruct's crcValue and allStep, four bytes each, which come
    /// ahead of key.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8
    }

    public enum FullKeyProgPageCmd
    {
        OPEN = 16,
        MOD = 17,
        PROG = 18,
        MEDIA = 19,
        RESET = 21,
        LOCK = 22,
        SELECTOR_RETURN = 23,
        IMPORT = 24,
        EXPORT = 25,
        SUB_CLOSE = 29,
        SUB_CLOSE_OVER = 30,
        CLOSE = 31
    }

    /// <summary>
    /// key is a reference to a two-dimensional array. default(FullKeyProgStruct) leaves it null,
    /// and a copy of the struct shares the same array.
    /// </summary>
    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    }

    /// <summary>
    /// channel sits at offset 3, after nullA, nullB and nullC, and the uint addr starts at offset
    /// 4, eight bytes in all.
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
        CHANNEL = 2
    }

    /// <summary>
    /// Each value is a different single bit: 0x02, 0x04, 0x08 and 0x10.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08,
        FAST_INFO = 0x10
    }

    /// <summary>
    /// KEY_M2_CRC_INIT and CBK_M1_CRC_INIT take 0xc2 and 0xc3 implicitly from 0xc1, and ME_CRC_INIT
    /// jumps to 0xc5. Enum.GetValues sorts by value, so INIT_START = 0x00 comes first.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xc1,
        KEY_M2_CRC_INIT,
        CBK_M1_CRC_INIT,
        ME_CRC_INIT = 0xc5,
        INIT_START = 0x00,
        INFO_INIT = 0xf0,
        G24_INIT = 0x0f,
        DEV_INIT = 1,
        LAYER_KEY_INIT = 12,
        KEY_M1_INIT = 2,
        KEY_M1_SEQ_INIT = 3,
        KEY_M2_INIT = 4,
        KEY_M2_SEQ_INIT = 5,
        CBK_M1_INIT = 13,
        CBK_M1_SEQ_INIT = 14,
        MB_INIT = 6,
        MT_INIT = 7,
        ME_INIT = 8,
        ME_SEQ_INIT = 10,
        MC_INIT = 9,
        MA_INIT = 11,
        INIT_END = 0xFE,
        DRIVER_SLAVE_TEST = 0xEE
    }

    /// <summary>
    /// INIT_ALL_PACK_CNT, INIT_CUR_PACK_CNT and INIT_LAST_PACK_SIZE are spaced two apart, and
    /// INIT_DATA follows one after the last of them.
    /// </summary>
    public enum INIT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        INIT_MODE = 2,
        INIT_ALL_PACK_CNT = 3,
        INIT_CUR_PACK_CNT = 5,
        INIT_LAST_PACK_SIZE = 7,
        INIT_DATA = 8
    }
    







    /// <summary>
    /// KEY_M2_CRC and CBK_CRC are 0xc2 and 0xc3 implicitly. Each _OP and _ED pair for HOOK, DRIVER
    /// and FN differs by one, and no two members share a value.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xc1,
        KEY_M2_CRC,
        CBK_CRC,
        ME_CRC = 0xc5,
        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,
        DEV = 0x02,
        KEY_LAYER = 0x0c,
        KEY = 0x03,
        KEY_SEQ = 0x04,
        CBK = 0x0d,
        CBK_SEQ = 0x0e,

        MB = 0x05,
        MB_EQ = 0x06,
        MA = 0x07,
        MT = 0x08,
        ME = 0x09,
        ME_SEQ = 0x0a,
        MC = 0x0b,
        G24_SET = 0x0f,
        ASSOCIATE_CMD = 0xab,
        BAT = 0xb1,
        
        HOOK_OP=0xE1,
        HOOK_ED=0xE2,

        DRIVER_OP = 0xf1,
        DRIVER_ED = 0xf2,

        FN_OP = 0xf3,
        FN_ED = 0xf4,

        PLAY_NEXT = 0xf5,
        PLAY_PREVIOUS = 0xf6,
        PLAY_PAUSE = 0xf7,

        SAVE_END = 0xfe,

        FACTORY_RESET = 0xcc,
        IAP_MODE = 0xdd
    }

    /// <summary>
    /// There is no DIR member here, and SPEED1 through B each sit one below their MB_INDEX
    /// counterparts; for example, R is 8 here and 9 there.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        SPEED1 = 3,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R = 8,
        G = 9,
        B = 10
    }

    public enum MA_LaserPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    /// <summary>
    /// LASER is 2 implicitly.
    /// </summary>
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MB_AssociateAddPageCmd
    {
        OPEN = 0x10,
        SELECT_FILE = 18,
        CANCEL = 19,
        CLOSE = 31
    }

    public enum MB_AssociatePageCmd
    {
        OPEN = 16,
        ADD = 17,
        APPLAY = 18,
        DELETE = 20,
        CLEAR = 21,
        MOVE_UP = 22,
        MOVE_DOWN = 23,
        SELECTOR_OPEN = 27,
        SELECTOR_RETURN = 28,
        SUB_CLOSE = 29,
        SUB_CLOSE_OVER = 30,
        CLOSE = 31
    }

    /// <summary>
    /// Eight bytes with speed1 at offset 6; the layout matches Mix64's MB_Breath, but this is a
    /// different type.
    /// </summary>
    public struct MB_Breath
    {
        public byte dir;
        public byte nullA;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    public enum MB_BreathPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;
        public ushort stream_speed;
        
        public ushort spec_speed;
        public byte spec_count;
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }

    /// <summary>
    /// Compared with the Mix64 enum, this one adds STYLE_DYANMIC = 2 and STYLE_SLOW = 3.
    /// Enum.GetValues order runs 1, 2, 3, 16, 30, 31, 224.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 16,
        SET_RECORD_DEVICE = 1,
        STYLE_DYANMIC = 2,
        STYLE_SLOW = 3,
        EQ_EXT_RESET = 30,
        CLOSE = 31,
        TEST_ADD = 224
    }

    public enum MB_GradientPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    /// <summary>
    /// As in Mix64, each number from 8 to 11 carries two names, one from the colour group and one
    /// from the EQ group.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        DIR = 3,
        SPEED1 = 4,
        SPEED2 = 6,
        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11,
        EQ_MODE = 8,
        EQ_BUTTOM_MODE = 9,
        EQ_MAIN_GAIN = 10,
        EQ_SPEC_GAIN = 11
    }

    public enum MB_LadderPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public struct MB_Light
    {
        public byte dir;
        public byte nullA;
        public ushort speed1;
        public ushort speed2;
    }


    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    public enum MB_NormallyPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MB_RainPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MB_RipplePageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MB_RollPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MB_StarPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MB_StreamPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MB_WavePageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MB_WindPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MC_ApmGradientPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MC_ApmReptilePageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MC_ApmStreamPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MC_BlinkPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    /// <summary>
    /// Four colour bytes, then speed1 at offset 4, six bytes in all.
    /// </summary>
    public struct MC_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    public enum MC_BreathPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MC_GradientPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }
}
