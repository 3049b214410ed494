/*
 * Defines the LT67 keyboard's numeric codes as enums: page action codes, device command codes,
 * byte positions inside packets, and structs that hold per-key and lighting settings. Each *_INDEX
 * enum counts from PACK_HEAD at 0 and MASTER at 1, with fields from 2 upward; where a field spans
 * two or four bytes, the next index skips ahead to match. The MB, MT, ME, MC, MA, key and device
 * families each have command, index and struct types that share names but not always order or
 * values, so convert between them by name rather than by arithmetic. Several enums give two names
 * one value, which C# allows but which makes Enum.ToString and reverse lookup ambiguous.
 */
namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Top-level navigation codes: open, the mix pages, key programming and close fill the
    /// 0x10–0x1F band, while SETTING, FACTORY_RESET, IAP_MODE, LANGUAGE, ABOUT and TEST sit far
    /// above it at 0xAA and 0xCC–0xFF.
    /// </summary>
    public enum NaviPageCMD
    {
        NULL = 0x00,
        OPEN = 0x10,
        KEY_PROG = 0x11,

        /// <summary>
        /// MIX_BUTTOM through MIX_CIRCLE run 0x12–0x16 and share names with the MixButtom,
        /// MixAttach, MixTop, MixEnter and MixCircle page enums below.
        /// </summary>
        MIX_BUTTOM = 0x12,
        MIX_ATTACH = 0x13,
        MIX_TOP = 0x14,
        MIX_ENTER = 0x15, 
        MIX_CIRCLE = 0x16,

        COMBO_KEY_PROG = 0x17,

        /// <summary>
        /// SUB_CLOSE, SUB_CLOSE_OVER and CLOSE at 0x1D–0x1F recur with these values in most page
        /// enums; MixButtomPageCmd and MixCirclePageCmd move them because their own entries reach
        /// into that range.
        /// </summary>
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,

        SETTING = 0xAA,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        LANGUAGE = 0xFD,
        ABOUT = 0xFE,
        TEST = 0xFF,

    }
    /// <summary>
    /// Implicit values continue from OPEN, so COPY_ID is 0x11 and LAG_TEST 0x12, while CLOSE is
    /// pinned at 0x1F.
    /// </summary>
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID,
        LAG_TEST,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// USB_MODE is 0x0F while the two BLE modes are 0x00 and 0x01, so a zeroed byte reads as
    /// BLE_MODE1 rather than as an unset value.
    /// </summary>
    public enum conn_mode_t
    {
        USB_MODE = 0x0f,

        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01,
    };

    /// <summary>
    /// POWER_MODE_BIT equals LOW_POWER_MODE, so masking a byte with 0x10 gives 0x00 for high power
    /// and 0x10 for low. POWER_INVALID also has that bit: 0xF0 &amp; 0x10 is 0x10, so the mask
    /// alone cannot tell invalid from low.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xf0,

        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,

        POWER_MODE_BIT = 0x10,
    };
    /// <summary>
    /// Values are not in declaration order: the 0xC1–0xC5 CRC codes come first, then 0x00–0x0F,
    /// with KEY_LAYER (0x0C) and G24_SET (0x0F) placed apart from their neighbours. KEY/KEY_SEQ,
    /// CBK/CBK_SEQ and ME/ME_SEQ each pair a code with a sequence variant one higher.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xc1,
        KEY_M2_CRC = 0xc2,
        CBK_CRC = 0xc3,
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

        /// <summary>
        /// HOOK, DRIVER and FN each come as an _OP/_ED pair on consecutive codes: 0xE1/0xE2,
        /// 0xF1/0xF2, 0xF3/0xF4.
        /// </summary>
        HOOK_OP = 0xe1,
        HOOK_ED = 0xe2,
        DRIVER_OP = 0xf1,
        DRIVER_ED = 0xf2,

        FN_OP = 0xf3,
        FN_ED = 0xf4,

        PLAY_NEXT = 0xf5,
        PLAY_PREVIOUS = 0xf6,
        PLAY_PAUSE = 0xf7,

        /// <summary>
        /// FACTORY_RESET (0xCC) and IAP_MODE (0xDD) repeat the values of the same-named NaviPageCMD
        /// entries.
        /// </summary>
        SAVE_END = 0xfe,
        FACTORY_RESET = 0xcc,
        IAP_MODE= 0xdd,
        LAG_TEST = 0xde,
    }
    /// <summary>
    /// Single and all-keys set/reset are 0x01–0x04, then ALL_DATA_START 0x05 and ALL_DATA_GET 0x06;
    /// MT_CMD repeats this set/reset/start/get pattern at 0x05–0x08.
    /// </summary>
    public enum PROG_CMD
    {
        PROG_SINGE_SET = 0x01,
        PROG_SINGE_RESET = 0x02,
        PROG_ALL_SET = 0x03,
        PROG_ALL_RESET = 0x04,
        PROG_ALL_DATA_START = 0x05,
        PROG_ALL_DATA_GET = 0x06,
    }
    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0x00,
        MT_INIT_CMD = 0x01,
        ME_INIT_CMD = 0x02,
        MEC_SEQ_INIT_CMD = 0x03,
        EQ_INIT_CMD = 0x04,
    }

    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// Two bytes; KEY_PROG_INDEX gives them positions MEIDA_BYTE 0x09 and MEIDA_DATA 0x0A.
    /// </summary>
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
    }
    public enum KEY_TYPE
    {
        KEY   = 0x00,
        MOUSE = 0x01,
    }
    /// <summary>
    /// Bytes from 0x09 up carry different fields depending on the layout, so names alias: KEY_TYPE,
    /// KEY_STEP and MEIDA_BYTE are all 0x09, and DES_ROW/DES_MOUSE_BUTTON and DES_COL/DES_MOUSE_X
    /// each share a value. Pick the name from context; Enum.GetName or ToString on an aliased value
    /// may return any of its names.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        KEY_CMD_TYPE = 0x02,
        KEY_MEM = 0x03,
        /// <summary>
        /// KEY_ALL_STEP is 0x04 and the next index is 0x06, so the step count takes two bytes.
        /// </summary>
        KEY_ALL_STEP = 0x04,

        KEY_ROW = 0x06,
        KEY_COL = 0x07,
        KEY_MODE = 0x08,

        KEY_TYPE = 0x09,

        DES_ROW = 0x0A,
        DES_COL = 0x0B,

        /// <summary>
        /// Mouse X spans 0x0B–0x0C and Y 0x0D–0x0E, two bytes each like the ushort mouseX and
        /// mouseY in ModeKeyStruct; the wheel follows at 0x0F, then MODE 0x10 and KEY_HOT_INTERVAL
        /// 0x11.
        /// </summary>
        DES_MOUSE_BUTTON = 0x0A,
        DES_MOUSE_X = 0x0B,
        DES_MOUSE_Y = 0x0D,
        DES_MOUSE_WHEEL = 0x0F,
        MODE = 0x10,
        KEY_HOT_INTERVAL = 0x11,
        /// <summary>
        /// These follow ProgKeyStruct's order at its field offset plus 9: step (offset 0, two
        /// bytes) at 0x09, isRoll (2) at 0x0B, isComboMode (3) at 0x0C, rollDelay (4) at 0x0D.
        /// </summary>
        KEY_STEP = 0x09,
        KEY_IS_ROLL = 0x0b,
        KEY_IS_COMBO_MODE = 0x0c,
        KEY_ROLL_DELAY = 0x0d,



        MEIDA_BYTE = 0x09,
        MEIDA_DATA = 0x0A,
        MEIDA_UP_CLEAR = 0x0B,
        MEIDA_NULL = 0x0C,
    };
    /// <summary>
    /// Keeps the key target (keyRow, keyCol) and the mouse target in separate fields, whereas the
    /// packet overlays them on 0x0A–0x0B. Under default sequential layout it is 12 bytes, with
    /// mouseX at offset 4 and interval at 10.
    /// </summary>
    public struct ModeKeyStruct
    {
        public byte type;
        public byte keyRow;
        public byte keyCol;
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;
    };
    /// <summary>
    /// Under default sequential layout it is 32 bytes: 8 bytes of named fields, then six private
    /// uints adding 24.
    /// </summary>
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte isComboMode;
        public ushort rollDelay;
        public byte nullB;
        public byte nullC;
        private uint null1;
        private uint null2;
        private uint null3;
        private uint null4;
        private uint null5;
        private uint null6;
    };
    /// <summary>
    /// Holds the media, mod and prog variants side by side rather than overlaid, so writing one
    /// leaves the others' values as they were.
    /// </summary>
    public struct KeyStruct
    {
        public byte mode; 
        public byte locked;
        public MediaKeyStruct media;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    };
    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM = 0x02,
        DI_ROM_VER = 0x08,
    }
    /// <summary>
    /// Transfer header: total packet count at 0x03–0x04, current packet at 0x05–0x06, last packet
    /// size at 0x07, data from 0x08. SEQ_INDEX uses the same positions for its first eight bytes.
    /// </summary>
    public enum INIT_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        INIT_MODE = 0x02,

        INIT_ALL_PACK_CNT = 0x03,
        INIT_CUR_PACK_CNT = 0x05,
        INIT_LAST_PACK_SIZE = 0x07,

        INIT_DATA = 0x08,
    }
    /// <summary>
    /// SAVE, RECORD and COMPLETE are 0x11–0x13; the delay codes 0x16 and 0x17 match those in
    /// ME_CustomPageCMD and CBKTrigPageCmd.
    /// </summary>
    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,

        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,

        CLOSE = 0x1F,
    }
    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,

        CLOSE = 0x1F,
    }

    public enum MediaModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,

        CLOSE = 0x1F,
    }
    /// <summary>
    /// SINGLE to RIPPLE are 0x11–0x14, the ME_MODE values plus 0x10, and PROG takes 0x15 where
    /// ME_MODE has CUSTOM 5. IMPORT through SELECTOR_RETURN run 0x18–0x1C, ending just below
    /// SUB_CLOSE.
    /// </summary>
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE,
        AREA,
        LAZER,
        RIPPLE,
        PROG,


        IMPORT = 0x18,
        EXPORT,
        RESET,
        LOCK,
        SELECTOR_RETURN,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Its 23 mode entries run from MB_EQ 0x11 to MB_HELIX 0x27, passing 0x1D–0x1F, so the close
    /// codes sit at 0xED–0xEF. Page code minus 0x10 equals MB_MODE_CMD only for MB_EQ and from
    /// MB_ROLL on; MB_BREATH is 0x12 but BREATH is 3, so map by name.
    /// </summary>
    public enum MixButtomPageCmd
    {
        OPEN = 0x10,
        MB_EQ,
        MB_BREATH,
        MB_STREAM,
        MB_STAR,
        MB_NORMALLY,
        MB_GRADIENT,
        MB_ROLL,
        MB_RIPPLE,
        MB_WIND,
        MB_WAVE,
        MB_LADDER,
        MB_RAIN,
        MB_ASSOCIATE,

        MB_CROSS,
        MB_BUMP,
        MB_WV,
        MB_ROTATION,
        MB_BLINK,
        MB_DONUT,
        MB_LOVE,
        MB_MOBA,
        MB_FPS,
        MB_HELIX,

        SUB_CLOSE = 0xed,
        SUB_CLOSE_OVER = 0xee,
        CLOSE = 0xef,
    }
    /// <summary>
    /// NORMALLY, BREATH and GRADIENT are 17–19, MT_MODE_CMD's 1–3 plus 16; RESET is pinned to 0x1B,
    /// so no name sits at 0x1A after EXPORT 0x19.
    /// </summary>
    public enum MixTopPageCmd
    {
        OPEN = 16,
        NORMALLY,
        BREATH,
        GRADIENT,

        IMPORT = 0x18,
        EXPORT,
        RESET = 0x1B,
        SELECTOR_RETURN,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// MA_RIPPLE 0x11 and MA_LASER 0x12 are MA_MODE_CMD's RIPPLE 1 and LASER 2 plus 0x10.
    /// </summary>
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE,
        MA_LASER,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// Speeds take two bytes each (SPEED1 0x03–0x04, SPEED2 0x05–0x06), then the custom-colour flag
    /// and R, G, B at 0x07–0x0A.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        MODE = 0x02,
        SPEED1 = 0x03,
        SPEED2 = 0x05,

        IS_CUSTOM_RGB = 0x07,
        R = 0x08,
        G = 0x09,
        B = 0x0A,
    }
    public enum MA_MODE_CMD
    {
        RIPPLE = 0x01,
        LASER = 0x02,
    }
    public enum MA_RipplePageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MA_LaserPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// Thirteen entries run from 0x11 to MC_HORSE at 0x1D, so the close codes move to 253–255. The
    /// order differs from MC_MODE_CMD (MC_APM_STREAM is 0x11 but APM_STREAM is 2) and from
    /// MixCircle's field order.
    /// </summary>
    public enum MixCirclePageCmd
    {
        OPEN = 0x10,
        MC_APM_STREAM,
        MC_STREAM,
        MC_APM_GRADIENT,
        MC_BREATH,
        MC_GRADIENT,
        MC_STAR,
        MC_NORMALLY,
        MC_BLINK,
        MC_APM_REPTILE,
        MC_TIMER,
        MC_BUMP,
        MC_LAZER,
        MC_HORSE,

        SUB_CLOSE = 253,
        SUB_CLOSE_OVER = 254,
        CLOSE = 255,
    }

    public enum ME_MODE
    {
        SINGLE = 0x01,
        AREA,
        LAZER,
        RIPPLE,

        CUSTOM,
    }
    /// <summary>
    /// 0x0C is 12, the byte count of MixEnterStruct's fields ahead of key: crc_value 4, allStep 2,
    /// then six single bytes.
    /// </summary>
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x0C,
    }
    /// <summary>
    /// 24 bytes under default sequential layout, with rollDelay a full uint at offset 4; ME_INDEX
    /// also gives ROLL_DELAY four bytes, 0x0E–0x11, before STEP at 0x12.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
        private uint nullA;
        private uint nullB;
        private uint nullC;
        private uint nullD;
    }
    /// <summary>
    /// 8 bytes of lock, mode and colour, then the 24-byte custom block: 32 bytes per key.
    /// </summary>
    public struct ME_KeyStruct
    {
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_CustomStruct custom;
    }
    /// <summary>
    /// key is a two-dimensional array reference, not inline data, so default(MixEnterStruct) has
    /// key null until an array is assigned.
    /// </summary>
    public struct MixEnterStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        private byte nullA;
        public ME_KeyStruct[,] key;
    }
    /// <summary>
    /// Column (0x05) comes before row (0x06) here, as in MT_INDEX and SEQ_INDEX, while
    /// KEY_PROG_INDEX puts row first; ME_ALL_STEP spans 0x03–0x04.
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        ME_CMD = 0x02,
        ME_ALL_STEP = 0x03,

        KEY_COL = 0x05,
        KEY_ROW = 0x06,

        IS_LOCK = 0x07,
        MODE = 0x08,
        IS_CUSTOM_RGB = 0x09,
        LED_R = 0x0A,
        LED_G = 0x0B,
        LED_B = 0x0C,

        IS_ROLL = 0x0D,
        ROLL_DELAY = 0x0E,
        STEP = 0x12,
    }
    public enum ME_MODE_CMD
    {
        SINGLE = 0x01,
        AREA = 0x02,
        LAZER = 0x03,
        RIPPLE = 0x04,
        CUSTOM = 0x05,
    }

    public enum MT_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        CMD_TYPE = 0x02,

        COL = 0x03,
        ROW = 0x04,
        ACTIVE = 0x05,
        MODE = 0x06,

        /// <summary>
        /// A, R, G, B at 0x07–0x0A follow MT_Light's field order.
        /// </summary>
        A = 0x07,
        R = 0x08,
        G = 0x09,
        B = 0x0A,
    }
    public enum MT_MODE_CMD
    {
        NORMALLY = 0x01,
        BREATH = 0x02,
        GRADIENT = 0x03,
    }
    public enum MT_NormallyPageCMD
    {
        OPEN = 16,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    }
    public struct MixTop
    {
        public MT_Led[,] led;
    }
    [System.Serializable]
    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }
    [System.Serializable]
    public struct MT_Light
    {
        public byte a;
        public byte r;
        public byte g;
        public byte b;
    }
    /// <summary>
    /// SINGLE through ARROW are 1–4; ALL_SET to ALL_DATA_GET take 5–8, the slots PROG_CMD fills at
    /// 3–6.
    /// </summary>
    public enum MT_CMD
    {
        SINGLE = 0x01,
        ROW,
        WASD,
        ARROW,
        ALL_SET = 0x05,
        ALL_RESET,
        ALL_DATA_START,
        ALL_DATA_GET
    }
    /// <summary>
    /// Unlike MA_INDEX, MODE is at 0x03 with no name at 0x02; speeds take two bytes each from 0x04
    /// and 0x06, then the colour flag and R, G, B at 0x08–0x0B.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        MODE = 0x03,
        SPEED1 = 0x04,
        SPEED2 = 0x06,

        IS_CUSTOM_RGB = 0x08,
        R = 0x09,
        G = 0x0a,
        B = 0x0b,
    }
    public enum MC_MODE_CMD
    {
        APM_GRADIENT = 0x01,
        APM_STREAM,
        BREATH,
        GRADIENT,
        STREAM,
        STAR,
        NORMALLY,

        BLINK,
        APM_REPTILE,
        TIMER,
        BUMP,
        LAZER,
        HORSE,
    }
    /// <summary>
    /// Colour comes before speeds here, 8 bytes in all, while MC_INDEX puts speeds first, so the
    /// struct's bytes do not line up with the packet.
    /// </summary>
    public struct MC_Light
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
        public ushort speed2;
    }
    /// <summary>
    /// One MC_Light per mode, but ordered breath, gradient, stream, star, apmGradient and so on,
    /// not in MC_MODE_CMD order.
    /// </summary>
    public struct MixCircle
    {
        public byte mode;
        public byte nullA;
        public MC_Light breath;
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;
        public MC_Light apmStream;
        public MC_Light normally;

        public MC_Light blink;
        public MC_Light apm_reptile;
        public MC_Light timer;
        public MC_Light bump;
        public MC_Light lazer;
        public MC_Light horse;
    }
    /// <summary>
    /// The EQ fields reuse 0x08–0x0B, the positions of the colour flag and R, G, B, so an EQ packet
    /// and a colour packet read those bytes differently.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        MODE = 0x02,
        DIR = 0x03,
        SPEED1 = 0x04,
        SPEED2 = 0x06,

        IS_CUSTOM_RGB = 0x08,
        R = 0x09,
        G = 0x0A,
        B = 0x0B,

        EQ_MODE = 0x08,
        EQ_BUTTOM_MODE = 0x09,
        EQ_MAIN_GAIN = 0x0A,
        EQ_SPEC_GAIN = 0x0B,


    }
    /// <summary>
    /// NONE is 0 and the rest count up to HELIX at 23; only DARK is pinned, at 0xFE. MixButtom's
    /// fields from eq to helix follow this order.
    /// </summary>
    public enum MB_MODE_CMD
    {
        NONE,
        EQ,
        NORMALLY,
        BREATH,
        GRADIENT,
        STREAM,
        STAR,
        ROLL,
        RIPPLE,
        WIND,
        WAVE,
        LADDER,
        RAIN,
        ASSOCIATE,

        CROSS,
        BUMP,
        WV,
        ROTATION,
        BLINK,
        DONUT,
        LOVE,
        MOBA,
        FPS,
        HELIX,

        DARK = 0xfe,
    }
    /// <summary>
    /// Has no custom-colour flag; MixButtom uses it for gradient, star and wind, and MB_Breath,
    /// which adds isCustomRGB, for most other modes.
    /// </summary>
    public struct MB_Light
    {
        public byte dir;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
        public ushort speed2;
    }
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
    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
    /// <summary>
    /// Gains are sbyte, holding −128 to 127; the six spec_gain fields match the six bytes 0x0B–0x10
    /// that M64F's FAST_CONN_CMD_INDEX leaves between FC_EQ_SPEC_GAIN and FC_LIGHT_SYNC_ACTIVE.
    /// </summary>
    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;
        public ushort stream_speed;
        public ushort spec_speed;
        public byte nullA;
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }
    public struct MB_Associate
    {
        public byte mode;
        byte nullA;
        byte nullB;
        byte nullC;
    }
    public struct MixButtom
    {
        public byte mode;
        public byte nullA;
        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient;
        public MB_Breath stream;
        public MB_Light star;
        public MB_Breath roll;
        public MB_Breath ripple;
        public MB_Light wind;
        public MB_Breath wave;
        public MB_Breath ladder;
        public MB_Breath rain;
        public MB_Associate associate;

        public MB_Breath cross;
        public MB_Breath bump;
        public MB_Breath wv;
        public MB_Breath rotation;
        public MB_Breath blink;
        public MB_Breath donut;
        public MB_Breath love;
        public MB_Breath moba;
        public MB_Breath fps;
        public MB_Breath helix;
    }
    /// <summary>
    /// Only OPEN, EQ_EXT_RESET (30) and CLOSE lie in the 0x10–0x1F band; SET_RECORD_DEVICE through
    /// STYLE_SLOW are 1–3 and TEST_ADD is 0xE0.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 16,
        SET_RECORD_DEVICE = 1,
        STYLE_DYANMIC,
        STYLE_SLOW,
        EQ_EXT_RESET = 30,
        CLOSE = 0x1F,

        TEST_ADD = 0xE0,

    }
    public enum MB_NormallyPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_BreathPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_StreamPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_StarPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_GradientPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_RollPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_RipplePageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_WindPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_WavePageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_LadderPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_RainPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_CrossPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_BumpPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_WvPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_RotationPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_BlinkPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_DonutPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_LovePageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_MobaPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_FpsPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MB_HelixPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// ADD 17 and APPLAY 18, no name at 19, DELETE 20 to MOVE_DOWN 23; SELECTOR_OPEN 27 is followed
    /// by SELECTOR_RETURN 28, SUB_CLOSE 29 and SUB_CLOSE_OVER 30.
    /// </summary>
    public enum MB_AssociatePageCmd
    {
        OPEN = 16,
        ADD,
        APPLAY,
        DELETE = 20,
        CLEAR,
        MOVE_UP,
        MOVE_DOWN,

        SELECTOR_OPEN = 27,
        SELECTOR_RETURN,
        SUB_CLOSE,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,
    }
    public enum MB_AssociateAddPageCmd
    {
        OPEN = 16,
        SELECT_FILE = 18,
        CANCEL,
        CLOSE = 0x1F,
    }
    public enum MC_ApmStreamPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_ApmGradientPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_BreathPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_GradientPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_StreamPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_StarPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_NormallyPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_BlinkPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_ApmReptilePageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_TimerPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_BumpPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_LazerPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    public enum MC_HorsePageCmd
    {
        OPEN = 16,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// MOUSE_HOOK_PAUSE and MOUSE_HOOK_RESUME take 0x14 and 0x15, which ProgModePageCmd leaves
    /// unnamed before APPLY_DELAY.
    /// </summary>
    public enum ME_CustomPageCMD
    {
        OPEN = 16,
        SAVE,
        RECORD,
        COMPLETE,
        MOUSE_HOOK_PAUSE,
        MOUSE_HOOK_RESUME,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// CANCEL is written 18 here and 0x12 in ME_SinglePageCMD; both are SAVE plus one.
    /// </summary>
    public enum ME_NormalPageCMD
    {
        OPEN = 16,
        SAVE,
        CANCEL= 18,
        CLOSE = 0x1F,
    }
    public enum ME_SinglePageCMD
    {
        OPEN = 16,
        SAVE,

        CANCEL = 0x12,

        CLOSE = 0x1F,
    }

    public enum DEV_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        DEV_MODE = 0x02,
        KEY_MEM_NUM = 0x03,

        BRIGHT = 0x04,
        LIGHT_MODE = 0x05,

        MC_BRIGHT = 0x06,
        MC_IS_SYNC = 0x07,

        MULTIPLEX_CONFIG = 0x08,
        KEY_DELAY = 0x09,

        ME_ARGB_SPEED = 0x0a,
        ME_SPREAD_SPEED = 0x0c,

        MT_BREATH_SPEED = 0x0e,
        MT_GRADIENT_SPEED = 0x0F,
        MULTIPLEX_CONFIG2 = 0x10,
        MULTIPLEX_CONFIG3 = 0x11,
        FN_MB_MODE = 0x12,
        FN_MC_MODE = 0x13,
    }
    /// <summary>
    /// Each field's offset under default layout plus 2 gives its DEV_INDEX position: devPlexConfig
    /// 0 → 0x02, meArgbSpeed 8 → 0x0A, multiPlexConfig3 15 → 0x11. FN_MB_MODE and FN_MC_MODE have
    /// no field here.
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
    /// DC starts at 33, leaving 32 unnamed, with DC_PLUS and PWM at 34 and 35.
    /// </summary>
    public enum SettingPageCmd
    {
        OPEN = 16,
        CLOSE = 0x1f,
        DC = 33,
        DC_PLUS,
        PWM,
    }

    /// <summary>
    /// After the shared eight-byte header, ALL_STEP spans 0x0A–0x0B and STEP_INTERVAL 0x0C–0x0F;
    /// one step then holds type 0x10, column 0x11 (aliased by STEP_MOUSE), row 0x12 and status
    /// 0x13.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        SEQ_CMD = 0x02,
        ALL_PACK_CNT = 0x03,
        CUR_PACK_NUM = 0x05,
        LAST_PACK_STEP = 0x07,


        KEY_COL = 0x08,
        KEY_ROW = 0x09,
        ALL_STEP = 0x0A,
        STEP_INTERVAL = 0x0C,
        STEP_TYPE = 0x10,
        STEP_COL = 0x11,
        STEP_ROW = 0x12,
        STEP_MOUSE = 0x11,
        STEP_STATUS = 0x13,



    }
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;
    }
}
