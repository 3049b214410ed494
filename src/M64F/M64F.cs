/*
 * Defines the command codes, packet byte positions and settings layouts for building and reading
 * this keyboard's configuration messages. MASTER_CMD values name the kind of message. Each *_INDEX
 * enum gives byte positions inside a packet, starting with PACK_HEAD at 0 and MASTER at 1. The
 * structs hold the settings carried for the MB, MA, MC, MT and ME groups. The *PageCmd enums share
 * one scheme: OPEN is 0x10, sub-actions follow it, and most end with CLOSE at 0x1f. Changing an
 * explicit value or the order of members also renumbers every implicit member after it.
 */
namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Values are neither in order nor contiguous. The CRC codes 0xc1–0xc5 equal the CRC codes of
    /// INIT_CMD in the M75F namespace. That namespace declares its own MASTER_CMD, where LIGHT_CFG
    /// is 0x12 instead of 0x10.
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
        LIGHT_CFG = 0x10,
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
        ASSOCIATE_CMD = 0xab,//合联
        BAT = 0xb1,
        HOOK_OP = 0xe1,
        HOOK_ED = 0xe2,
        DRIVER_OP = 0xf1,
        DRIVER_ED = 0xf2,
        FN_OP = 0xf3,
        FN_ED = 0xf4,
        //04 FC
        PLAY_NEXT = 0xF5,
        PLAY_PREVIOUS = 0xF6,
        PLAY_PAUSE = 0xF7,
        SAVE_END = 0xfe,
        FACTORY_RESET = 0xCC,//恢复出厂设置
        IAP_MODE = 0xdd,
        LAG_TEST = 0xde
    }

    /// <summary>
    /// PACK_HEAD through MODE take 0–2. SPEED1 at 3 and SPEED2 at 5 leave two positions each, so
    /// IS_CUSTOM_RGB is 7 and R, G, B follow as 8, 9 and 10.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD,
        MASTER,
        MODE,
        SPEED1 = 0x3,
        SPEED2 = 0x5,
        IS_CUSTOM_RGB = 0x7,
        R,
        G,
        B
    }

    //Ripple page cmd
    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }
    //Laser page cmd
    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    /// <summary>
    /// In MixAttachPageCmd, MA_RIPPLE and MA_LASER are these values plus 0x10 (0x11 and 0x12).
    /// </summary>
    public enum MA_MODE_CMD
    {
        RIPPLE = 0x01,
        LASER = 0x02
    }

    /// <summary>
    /// M1_Path is a const, so it is not stored in each value; an instance holds only the four byte
    /// fields, and only mode is public.
    /// </summary>
    public struct MB_Associate
    {
        public const string M1_Path = @"\AssociateM1.bin";
        public byte mode;
        private byte nullA;
        private byte nullB;
        private byte nullC;
    }

    //Associate add page cmd
    public enum MB_AssociateAddPageCmd
    {
        OPEN = 0x10,
        SELECT_FILE = 0x12,
        /// <summary>
        /// Counts on from SELECT_FILE, so its value is 0x13.
        /// </summary>
        CANCEL,
        CLOSE = 0x1f
    }

    //Associate page cmd
    public enum MB_AssociatePageCmd
    {
        /// <summary>
        /// Implicit members count up from the last explicit one: ADD 0x11, APPLAY 0x12, CLEAR 0x15,
        /// MOVE_UP 0x16, MOVE_DOWN 0x17, then SELECTOR_RETURN 0x1c, SUB_CLOSE 0x1d and
        /// SUB_CLOSE_OVER 0x1e. No member takes 0x13 or 0x18–0x1a.
        /// </summary>
        OPEN = 0x10,
        ADD,
        APPLAY,
        DELETE = 0x14,
        CLEAR,
        MOVE_UP,
        MOVE_DOWN,
        SELECTOR_OPEN = 0x1b,
        SELECTOR_RETURN,
        SUB_CLOSE,
        SUB_CLOSE_OVER,
        CLOSE = 0x1f
    }

    //Blink page cmd
    public enum MB_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    /// <summary>
    /// Field widths add up to 8 bytes: six single bytes and the two-byte speed1. MixButtom uses
    /// this type for 17 of its 23 mode members.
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

    //Breath page cmd
    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    //Bump page cmd
    public enum MB_BumpPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    //Cross page cmd
    public enum MB_CrossPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    //Donut page cmd
    public enum MB_DonutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// Field widths add up to 14 bytes: two mode bytes, two ushort speeds, one byte and seven sbyte
    /// gains. Each gain can therefore hold -128 to 127.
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

    //Eq page cmd
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// Unlike the other page enums, three codes sit below OPEN, and TEST_ADD at 0xe0 lies above
        /// CLOSE.
        /// </summary>
        SET_RECORD_DEVICE = 0x01,
        STYLE_DYANMIC = 0x02,
        STYLE_SLOW = 0x03,

        EQ_EXT_RESET = 0x1e,
        CLOSE = 0x1f,

        TEST_ADD = 0xe0
    }

    //Fps page cmd
    public enum MB_FpsPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    //Gradient page cmd
    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    //Helix page cmd
    public enum MB_HelixPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// SPEED1 at 4 and SPEED2 at 6 leave two positions each. IS_CUSTOM_RGB, R, G and B then take
    /// 8–11.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD,
        MASTER,
        MODE,
        DIR,
        SPEED1 = 0x4,
        SPEED2 = 0x6,
        IS_CUSTOM_RGB = 0x8,
        R,
        G,
        B,
        /// <summary>
        /// The EQ members reuse positions 8–11 already named by IS_CUSTOM_RGB through B. Because of
        /// these shared values, Enum.ToString on 8–11 may return either name, so compare numbers
        /// rather than names.
        /// </summary>
        EQ_MODE = 0x8,
        EQ_BUTTOM_MODE,
        EQ_MAIN_GAIN = 0xa,
        EQ_SPEC_GAIN = 0xb,

    }

    //Ladder page cmd
    public enum MB_LadderPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    /// <summary>
    /// Field widths add up to 8 bytes, the same as MB_Breath, but this type has two speeds and no
    /// isCustomRGB. MixButtom uses it for gradient, star and wind.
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

    //Love page cmd
    public enum MB_LovePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// EQ through HELIX run from 0x01 to 0x17 with no gaps, in the same order as the mode members
    /// of MixButtom. NONE and DARK have no member there.
    /// </summary>
    public enum MB_MODE_CMD
    {
        NONE = 0x00,
        EQ = 0x01,
        NORMALLY = 0x02,
        BREATH = 0x03,
        GRADIENT = 0x04,
        STREAM = 0x05,
        STAR = 0x06,
        ROLL = 0x07,
        RIPPLE = 0x08,
        WIND = 0x09,
        WAVE = 0x0a,
        LADDER = 0x0b,
        RAIN = 0x0c,
        ASSOCIATE=0x0d,
        CROSS = 0x0e,
        BUMP = 0x0f,
        WV = 0x10,
        ROTATION = 0x11,
        BLINK = 0x12,
        DONUT = 0x13,
        LOVE = 0x14,
        MOBA = 0x15,
        FPS = 0x16,
        HELIX = 0x17,
        DARK = 0xfe
    }

    //Moba page cmd
    public enum MB_MobaPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    //Normally page cmd
    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Rain page cmd
    public enum MB_RainPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    //Ripple page cmd
    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Roll page cmd
    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Rotation page cmd
    public enum MB_RotationPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Star page cmd
    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Stream page cmd
    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Wave page cmd
    public enum MB_WavePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    //Wind page cmd
    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    //WV page cmd
    public enum MB_WvPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    //ApmGradient page cmd
    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //ApmReptile page cmd
    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //ApmStream page cmd
    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Blink page cmd
    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Breath page cmd
    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Bump page cmd
    public enum MC_BumpPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Gradient page cmd
    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Horse page cmd
    public enum MC_HorsePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    /// <summary>
    /// Position 2 has no member. MODE is 3, SPEED1 4, SPEED2 6 and IS_CUSTOM_RGB 8, with R, G and B
    /// at 9, 10 and 11.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD,
        MASTER,
        MODE = 0x3,
        SPEED1,
        SPEED2 = 0x6,
        IS_CUSTOM_RGB = 0x8,
        R,
        G,
        B
    }

    //Lazer page cmd
    public enum MC_LazerPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    /// <summary>
    /// Field widths add up to 8 bytes. Every mode member of MixCircle uses this one type.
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
    /// Values run from 1 to 13 with no gaps, APM_GRADIENT to HORSE. MixCirclePageCmd lists the same
    /// modes in a different order, so a page code cannot be derived from a mode value by adding a
    /// fixed offset.
    /// </summary>
    public enum MC_MODE_CMD
    {
        APM_GRADIENT = 0x1,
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
        HORSE
    }

    //Normally page cmd
    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Star page cmd
    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Stream page cmd
    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    //Timer page cmd
    public enum MC_TimerPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    /// <summary>
    /// Matches ProgModePageCmd value for value, except for MOUSE_HOOK_PAUSE and MOUSE_HOOK_RESUME
    /// at 0x14 and 0x15, which that enum lacks.
    /// </summary>
    public enum ME_CustomPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        MOUSE_HOOK_PAUSE = 0x14,
        MOUSE_HOOK_RESUME = 0x15,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,

        CLOSE = 0x1f
    }

    /// <summary>
    /// Field widths add up to 24 bytes: two byte flags, the two-byte step, the four-byte rollDelay
    /// and four private uints.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;

        public ushort step;

        public uint rollDelay;
        private uint nA0;
        private uint nB1;
        private uint nC2;
        private uint nD3;
    }

    //~~~~~~~~~~ ME key press start ~~~~~~~~~~
    public enum ME_INDEX
    {
        /// <summary>
        /// Implicit values continue from the explicit ones: IS_LOCK 7, MODE 8, IS_CUSTOM_RGB 9,
        /// LED_R to LED_B 10–12 and IS_ROLL 13. ROLL_DELAY is then 0x0e (14) and STEP 0x12 (18), a
        /// four-position span that matches the uint width of ME_CustomStruct.rollDelay.
        /// </summary>
        PACK_HEAD,
        MASTER,
        ME_CMD,

        ME_ALL_STEP = 3,
        KEY_COL = 5,
        KEY_ROW,

        //key struct
        IS_LOCK,
        MODE,

        //mode normal
        IS_CUSTOM_RGB, LED_R, LED_G, LED_B,

        //mode custom
        IS_ROLL, ROLL_DELAY = 0xe,

        //mode custom step
        STEP = 0x12
    }

    /// <summary>
    /// custom is embedded by value, so every key value carries the full ME_CustomStruct whatever
    /// its mode.
    /// </summary>
    public struct ME_KeyStruct
    {
        //index 0
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;

        //normal params
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;

        //mode is custom
        public ME_CustomStruct custom;
    }

    /// <summary>
    /// ME_MODE and ME_MODE_CMD have identical names and values, so a cast between them keeps the
    /// number. MixEnterPageCmd codes SINGLE to RIPPLE are these values plus 0x10, and its PROG
    /// takes 0x15, where CUSTOM would fall.
    /// </summary>
    public enum ME_MODE
    {
        SINGLE = 0x01,//single color
        AREA = 0x02,//area color
        LAZER = 0x03,//lazer
        RIPPLE = 0x04,//ripple
        CUSTOM = 0x05//custom
    }

    public enum ME_MODE_CMD
    {
        SINGLE = 0x01,//single color
        AREA = 0x02,//area color
        LAZER = 0x03,//lazer
        RIPPLE = 0x04,//ripple
        CUSTOM = 0x05//custom
    }

    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F
    }

    public enum ME_OFFSET
    {
        /// <summary>
        /// 12 equals the widths of the MixEnterStruct fields ahead of key: 4 for crc_value, 2 for
        /// allStep and six single bytes.
        /// </summary>
        INIT_STRUCT_OFFSET = 12
    }

    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F
    }
    //~~~~~~~~~~~~~~ ME end ~~~~~~~~~~~~~~


    public enum MT_CMD
    {
        SINGLE = 0x01,
        ROW = 0x02,
        WASD = 0x03,
        ARROW = 0x04,

        /// <summary>
        /// ALL_SET is 5, so ALL_RESET, ALL_DATA_START and ALL_DATA_GET take 6, 7 and 8.
        /// </summary>
        ALL_SET = 5,
        ALL_RESET,
        ALL_DATA_START,
        ALL_DATA_GET
    }

    /// <summary>
    /// Members run from 0 to 10 with no gaps. A, R, G and B at 7–10 follow the a, r, g, b order of
    /// MT_Light.
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD,
        MASTER,
        CMD_TYPE,
        COL,
        ROW,
        ACTIVE,
        MODE,
        A,
        R,
        G,
        B
    }

    /// <summary>
    /// Runtime serialization of this struct also serializes its MT_Light fields, so MT_Light needs
    /// the attribute too; without it, serializing an MT_Led throws. The struct holds settings for
    /// NORMALLY and BREATH only, with no member for GRADIENT.
    /// </summary>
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

    public enum MT_MODE_CMD
    {
        NORMALLY = 0x01,
        BREATH = 0x02,
        GRADIENT = 0x03
    }

    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F
    }

    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
    }

    public enum MediaModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F
    }

    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE,
        MA_LASER,

        /// <summary>
        /// SUB_CLOSE and SUB_CLOSE_OVER take 0x1d and 0x1e, just below CLOSE, the same pair most
        /// page enums here use.
        /// </summary>
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE = 0x1f
    }

    /// <summary>
    /// Every member is a struct held by value, so copying a MixButtom copies the settings of every
    /// mode. The members after nullA follow MB_MODE_CMD in order from EQ (0x01) to HELIX (0x17).
    /// </summary>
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
    /// The 23 mode codes count up from 0x11 to 0x27, past 0x1f, so the close codes sit at
    /// 0xed–0xef; a CLOSE at 0x1f would share MB_BUMP's value. The order differs from MB_MODE_CMD.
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
        SUB_CLOSE_OVER,
        CLOSE = 0xef
    }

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
    /// The 13 mode codes fill 0x11–0x1d, so the close codes sit at 0xfd–0xff instead of 0x1d–0x1f,
    /// because 0x1d is already MC_HORSE.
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

        SUB_CLOSE = 0xfd,
        SUB_CLOSE_OVER,
        CLOSE = 0xff
    }

    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE = 0x11,
        AREA = 0x12,
        LAZER = 0x13,
        RIPPLE = 0x14,
        PROG = 0x15,
        /// <summary>
        /// IMPORT, EXPORT and SELECTOR_RETURN through CLOSE have the same values as in
        /// MixTopPageCmd. RESET, however, is 0x1a here and 0x1b there, the value LOCK takes in this
        /// enum.
        /// </summary>
        IMPORT = 0x18,
        EXPORT = 0x19,
        RESET = 0x1a,
        LOCK = 0x1b,
        SELECTOR_RETURN = 0x1c,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1e,
        CLOSE = 0x1f
    }

    /// <summary>
    /// key is a two-dimensional array reference. A default instance holds null, and copying the
    /// struct shares one array instead of copying the keys.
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
        private byte entireNullA;

        public ME_KeyStruct[,] key;
    }

    /// <summary>
    /// led is a two-dimensional array reference: null in a default value and shared between copies.
    /// </summary>
    public struct MixTop
    {
        public MT_Led[,] led;
    }

    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY = 0x11,
        BREATH = 0x12,
        GRADIENT = 0x13,

        IMPORT = 0x18,
        EXPORT = 0x19,
        RESET = 0x1b,
        SELECTOR_RETURN = 0x1c,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1e,
        CLOSE = 0x1f
    }

    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f
    }

    /// <summary>
    /// One layout serves both key and mouse targets: keyRow and keyCol go with type 0, and the
    /// mouse fields go with type 1.
    /// </summary>
    public struct ModeKeyStruct
    {
        public byte type; //type :1 => mouse    type:0 => key
        //des key start ~~~~~
        public byte keyRow;
        public byte keyCol;
        //des key end ~~~~~
        //des mouse start ~~~~~
        public byte mouseButton;//0 -> left 1 -> right 2 -> middle (touch num)
        public ushort mouseX;//-128-127:left or right
        public ushort mouseY;//-128-127:down or up
        public byte mouseWheel;//up or down
        //des mouse end ~~~~~
        public byte mode; //0 -> hot  1 -> manual
        public ushort interval;
    }

    /// <summary>
    /// Sub-page codes KEY_PROG through COMBO_KEY_PROG count from 0x11 to 0x17. FACTORY_RESET (0xcc)
    /// and IAP_MODE (0xdd) equal the MASTER_CMD codes of the same names.
    /// </summary>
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
        COMBO_KEY_PROG,//组合键
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,
        SETTING = 0xaa,
        FACTORY_RESET = 0xcc,
        IAP_MODE = 0xdd,
        LANGUAGE = 0xfd,
        ABOUT = 0xFE,
        TEST = 0xff
    }

    public enum PROG_CMD
    {
        PROG_SINGE_SET = 0x01,
        PROG_SINGE_RESET = 0x02,
        PROG_ALL_SET,
        PROG_ALL_RESET,
        PROG_ALL_DATA_START,
        PROG_ALL_DATA_GET
    }

    /// <summary>
    /// The first six fields add up to 8 bytes, matching M75F's KEY_PROG_INDEX: KEY_STEP 9,
    /// KEY_IS_ROLL 11, KEY_IS_COMBO_MODE 12 and KEY_ROLL_DELAY 13. The six private uints add 24
    /// more bytes, for 32 in all.
    /// </summary>
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;  //是否循环  1 循环    0 播放一次
        public byte isComboMode;//组合模式  1 组合    0 单独触发
        public ushort rollDelay;
        //fill
        public byte nullB;
        public byte nullC;

        //每一步的数据
        private uint nA0;
        private uint nB1;
        private uint nC2;
        private uint nD3;
        private uint nE4;
        private uint nF5;
    }

    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1f
    }

    /// <summary>
    /// The counts at 3 and 5 leave two positions each, then LAST_PACK_STEP is 7, KEY_COL 8, KEY_ROW
    /// 9 and ALL_STEP 0x0a. Within a step, STEP_INTERVAL at 0x0c leaves four positions before
    /// STEP_TYPE at 0x10. STEP_COL and STEP_ROW are 0x11 and 0x12, and STEP_MOUSE reuses 0x11, so
    /// key and mouse data overlap there.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD,
        MASTER,
        SEQ_CMD,

        ALL_PACK_CNT = 0x3,
        CUR_PACK_NUM = 0x5,
        LAST_PACK_STEP = 0x7,
        KEY_COL = 0x8,
        KEY_ROW,
        ALL_STEP = 0xa,

        //step struct
        STEP_INTERVAL = 0xc,
        STEP_TYPE = 0x10,
        STEP_COL,
        STEP_ROW,

        STEP_MOUSE = 0x11,
        STEP_STATUS = 0x13
    }

    /// <summary>
    /// DC_PLUS and PWM count on from DC as 0x22 and 0x23, above CLOSE.
    /// </summary>
    public enum SettingPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
        DC = 0x21,
        DC_PLUS,
        PWM
    }

    /// <summary>
    /// USB_MODE is 0x0F, while the two BLE modes are 0 and 1.
    /// </summary>
    public enum conn_mode_t
    {
        //USB
        USB_MODE = 0x0F,
        //BLE
        BLE_MODE1 = 0x0,
        BLE_MODE2 = 0x1,
    }

    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;
    }

    /// <summary>
    /// POWER_MODE_BIT shares 0x10 with LOW_POWER_MODE, so masking with it gives 0x0 for
    /// HIGH_POWER_MODE and 0x10 for LOW_POWER_MODE. POWER_INVALID (0xF0) also has that bit set, so
    /// it must be compared as a whole byte.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x0,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10,
    }
}
