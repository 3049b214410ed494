/*
 * Holds the numeric vocabulary for the LT64 code: command bytes, mode numbers, page command codes,
 * and *_INDEX enums whose members are byte offsets into a buffer. Most index enums start with
 * PACK_HEAD at 0 and MASTER at 1 and put their payload from offset 2 or 3 on. A member marked as
 * two bytes spans its own offset and the next, so the following member sits two higher. Several
 * enums give two members one value where the same offset is read as different fields. Many page
 * enums share OPEN 0x10 and CLOSE 0x1F, so a raw byte is only meaningful once its enum type is
 * known.
 */
namespace RenraDex.Keyboard.LT64
{
    #region Layer

    /// <summary>
    /// Same four codes as ModModePageCmd, MediaModePageCmd and MT_NormallyPageCMD.
    /// </summary>
    public enum KeyLayerPageCmd {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    #endregion

    #region KEY
    /// <summary>
    /// Members are not in numeric order. All values lie between INIT_START 0x00 and INIT_END 0xFE,
    /// with the *_CRC_INIT codes at 0xC1..0xC5 above the 0x01..0x0F codes. MASTER_CMD gives the
    /// same numbers other names: 0x02 is KEY_M1_INIT here but DEV there. A byte must therefore be
    /// matched against this enum alone.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xC1,
        KEY_M2_CRC_INIT = 0xC2,
        CBK_M1_CRC_INIT = 0xC3,
        ME_CRC_INIT = 0xC5,
        INIT_START = 0x00,
        INFO_INIT = 0xF0,
        G24_INIT = 0x0F,
        DEV_INIT = 0x01,
        LAYER_KEY_INIT = 0x0C,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT = 0x03,
        KEY_M2_INIT = 0x04,
        KEY_M2_SEQ_INIT = 0x05,
        CBK_M1_INIT = 0x0D,
        CBK_M1_SEQ_INIT = 0x0E,
        MB_INIT = 0x06,
        MT_INIT = 0x07,
        ME_INIT = 0x08,
        ME_SEQ_INIT = 0x0A,
        MC_INIT = 0x09,
        MA_INIT = 0x0B,
        INIT_END = 0xFE,
        DRIVER_SLAVE_TEST = 0xEE,
    };

    /// <summary>
    /// The spacing between offsets gives field widths. ALL_PACK_CNT at 3 and CUR_PACK_NUM at 5 take
    /// two bytes each, and ALL_STEP at 10 takes two. STEP_INTERVAL at 12 runs four bytes, up to
    /// STEP_TYPE at 16.
    /// </summary>
    public enum SEQ_INDEX {
        PACK_HEAD = 0,
        MASTER = 1,
        SEQ_CMD = 2,
        ALL_PACK_CNT = 3,
        CUR_PACK_NUM = 5,
        LAST_PACK_STEP = 7,
        KEY_COL = 8,
        KEY_ROW = 9,
        ALL_STEP = 10,
        STEP_INTERVAL = 12,
        STEP_TYPE = 16,
        STEP_COL = 17,
        STEP_ROW = 18,
        /// <summary>
        /// Shares 17 with STEP_COL, so byte 17 of a step is read under either name. Enum.ToString
        /// or GetName on 17 may return either member.
        /// </summary>
        STEP_MOUSE = 17,
        STEP_STATUS = 19,
    }

    /// <summary>
    /// Shares its header with SEQ_INDEX up to offset 7: two-byte packet counts at 3 and 5, then one
    /// byte at 7. Payload byte k sits at 8 + k, so the fourth payload byte (k = 3) is at offset 11.
    /// </summary>
    public enum INIT_INDEX {
        PACK_HEAD = 0,
        MASTER = 1,
        INIT_MODE = 2,
        INIT_ALL_PACK_CNT = 3,
        INIT_CUR_PACK_CNT = 5,
        INIT_LAST_PACK_SIZE = 7,
        INIT_DATA = 8,
    }

    /// <summary>
    /// Values 0..2 run in the same order as FullKeyPageType (Mod, Prog, Media), so a cast between
    /// the two maps MOD to Mod, PROG to Prog and MEDIA to Media.
    /// </summary>
    public enum KEY_MODE : int {
        MOD = 0,
        PROG = 1,
        MEDIA = 2,
    }

    public enum KEY_PROG_INDEX : int {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_CMD_TYPE = 2,
        KEY_MEM = 3,
        KEY_ALL_STEP = 4,    //两字节
        KEY_ROW = 6,
        KEY_COL = 7,
        KEY_MODE = 8,
        KEY_TYPE = 9,

        DES_ROW = 10,
        DES_COL = 11,

        /// <summary>
        /// The mouse fields overlay DES_ROW and DES_COL. X occupies 11-12, Y occupies 13-14 and the
        /// wheel occupies 15.
        /// </summary>
        DES_MOUSE_BUTTON = 10,
        DES_MOUSE_X = 11,   //两字节
        DES_MOUSE_Y = 13,   //两字节
        DES_MOUSE_WHEEL = 15,

        MODE = 16,
        KEY_HOT_INTERVAL = 17,  //两字节

        /// <summary>
        /// Step takes two bytes at 9-10, then isRoll at 11, isComboMode at 12 and rollDelay at
        /// 13-14. These follow the same order and widths as the first fields of ProgKeyStruct.
        /// </summary>
        KEY_STEP = 9,
        KEY_IS_ROLL = 11,
        KEY_IS_COMBO_MODE = 12,
        KEY_ROLL_DELAY = 13,    //两字节

        MEIDA_BYTE=9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11,
        MEIDA_NULL = 12,
    }

    /// <summary>
    /// LAYER_KEY_ROW at 4 and LAYER_KEY_COL at 5 correspond to the row and col fields of
    /// layer_key_t.
    /// </summary>
    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_LAYER = 2,
        KEY_LAYER1_ACTIVE = 3,
        LAYER_KEY_ROW = 4,
        LAYER_KEY_COL = 5,
    }

    public enum KEY_TYPE : int {
        KEY = 0,
        MOUSE = 1,
    }

    /// <summary>
    /// Numbered from 1 with no 0 member, so default(PROG_CMD) is an unnamed value.
    /// </summary>
    public enum PROG_CMD
    {
        PROG_SINGE_SET = 1,
        PROG_SINGE_RESET = 2,
        PROG_ALL_SET = 3,
        PROG_ALL_RESET = 4,
        PROG_ALL_DATA_START = 5,
        PROG_ALL_DATA_GET = 6,
    }
    #endregion


    #region Light and Backlight

    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0,
        MT_INIT_CMD = 1,
        ME_INIT_CMD = 2,
        MEC_SEQ_INIT_CMD = 3,
        EQ_INIT_CMD = 4,
    };

    #region Top backlight
    /// <summary>
    /// A, R, G and B at 7..10 follow the field order of MT_Light (a, r, g, b).
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,

        CMD_TYPE = 2,
        COL = 3,
        ROW = 4,

        ACTIVE = 5,
        MODE = 6,

        A = 7,
        R = 8,
        G = 9,
        B = 10,
    }

    /// <summary>
    /// The MixTopPageCmd entries with the same names are these values plus 0x10: NORMALLY 1 becomes
    /// 0x11 and GRADIENT 3 becomes 0x13.
    /// </summary>
    public enum MT_MODE_CMD
    {
        NORMALLY = 1,
        BREATH = 2,
        GRADIENT = 3,
    };

    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    };

    /// <summary>
    /// ALL_DATA_START and ALL_DATA_GET are 7 and 8 here. The PROG_CMD members of those names are 5
    /// and 6.
    /// </summary>
    public enum MT_CMD
    {
        SINGLE = 1,
        ROW = 2,
        WASD = 3,
        ARROW = 4,
        ALL_SET = 5,
        ALL_RESET = 6,
        ALL_DATA_START = 7,
        ALL_DATA_GET = 8,
    }

    #endregion

    #region Mix Button backlight
    /// <summary>
    /// SPEED1 at 4 and SPEED2 at 6 take two bytes each, so the colour block starts at 8. The EQ_*
    /// members reuse 8..11, so those four bytes are read either as EQ fields or as IS_CUSTOM_RGB,
    /// R, G and B.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        DIR = 3,
        SPEED1 = 4,     //两字节
        SPEED2 = 6,     //两字节

        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11,

        //EQ 特殊处理
        EQ_MODE=8,
        EQ_BUTTOM_MODE=9,
        EQ_MAIN_GAIN=10,
        EQ_SPEC_GAIN=11,
    }

    /// <summary>
    /// Values 1..23 match the order of the per-mode fields in MixButtom, from eq (1) to helix (23).
    /// NONE 0 and DARK 0xFE fall outside that run and have no field there.
    /// </summary>
    public enum MB_MODE_CMD
    {
        NONE = 0,
        EQ = 1,
        NORMALLY = 2,
        BREATH = 3,
        GRADIENT = 4,
        STREAM = 5,

        STAR = 6,
        ROLL = 7,
        RIPPLE = 8,

        WIND = 9,
        WAVE = 10,

        LADDER = 11,
        RAIN = 12,

        ASSOCIATE = 13,

        CROSS = 14,
        BUMP = 15,
        WV = 16,
        ROTATION = 17,
        BLINK = 18,
        DONUT = 19,

        LOVE = 20,
        MOBA = 21,
        FPS = 22,
        HELIX = 23,

        DARK = 0xFE,
    }

    /// <summary>
    /// Mode entries are not MB_MODE_CMD plus 0x10. For example, MB_GRADIENT is 0x16 while GRADIENT
    /// is 4, and MB_BREATH is 0x12 while BREATH is 3. Entries run up to 0x27, so MB_BUMP takes
    /// 0x1F, the CLOSE value of most page enums, and this enum's closing codes sit at 0xED..0xEF.
    /// </summary>
    public enum MixButtomPageCmd {
        OPEN = 0x10,
        MB_EQ = 0x11,
        MB_BREATH = 0x12,
        MB_STREAM = 0x13,
        MB_STAR = 0x14,
        MB_NORMALLY = 0x15,
        MB_GRADIENT = 0x16,
        MB_ROLL = 0x17,
        MB_RIPPLE = 0x18,
        MB_WIND = 0x19,
        MB_WAVE = 0x1A,
        MB_LADDER = 0x1B,
        MB_RAIN = 0x1C,
        MB_ASSOCIATE = 0x1D,
        MB_CROSS = 0x1E,
        MB_BUMP = 0x1F,
        MB_WV = 0x20,
        MB_ROTATION = 0x21,
        MB_BLINK = 0x22,
        MB_DONUT = 0x23,
        MB_LOVE = 0x24,
        MB_MOBA = 0x25,
        MB_FPS = 0x26,
        MB_HELIX = 0x27,

        SUB_CLOSE = 0xED,
        SUB_CLOSE_OVER = 0xEE,
        CLOSE = 0xEF,
    };

    /// <summary>
    /// SET_RECORD_DEVICE, STYLE_DYANMIC and STYLE_SLOW sit at 0x01..0x03, below OPEN, and TEST_ADD
    /// at 0xE0 sits above CLOSE. A range test from OPEN to CLOSE therefore misses four members.
    /// </summary>
    public enum MB_EqPageCmd {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x01,
        STYLE_DYANMIC = 0x02,
        STYLE_SLOW = 0x03,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,
        TEST_ADD = 0xE0,
    };

    /// <summary>
    /// This and the following single-mode MB_*PageCmd enums, up to MB_LadderPageCmd and again
    /// MB_WvPageCmd through MB_MobaPageCmd, hold only OPEN 0x10 and CLOSE 0x1F.
    /// </summary>
    public enum MB_RollPageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_BreathPageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_WindPageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_WavePageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_BumpPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_RainPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_GradientPageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MB_StreamPageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_DonutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_CrossPageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MB_StarPageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MB_NormallyPageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MB_RotationPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MB_RipplePageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_LadderPageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// 0x11 is not a member: SELECT_FILE is 0x12 and CANCEL is 0x13.
    /// </summary>
    public enum MB_AssociateAddPageCmd {
        OPEN = 0x10,
        SELECT_FILE = 0x12,
        CANCEL = 0x13,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// 0x13 and 0x18..0x1A are not members. SELECTOR_OPEN, SELECTOR_RETURN and the two SUB_CLOSE
    /// codes take 0x1B..0x1E, as in ComboKeyProgPageCmd.
    /// </summary>
    public enum MB_AssociatePageCmd {
        OPEN = 0x10,
        ADD = 0x11,
        APPLAY = 0x12,
        DELETE = 0x14,
        CLEAR = 0x15,
        MOVE_UP = 0x16,
        MOVE_DOWN = 0x17,
        SELECTOR_OPEN = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public enum MB_WvPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MB_FpsPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_LovePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_HelixPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MB_MobaPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    /// <summary>
    /// The MixAttachPageCmd entries are these values plus 0x10: RIPPLE 1 becomes MA_RIPPLE 0x11 and
    /// LASER 2 becomes MA_LASER 0x12.
    /// </summary>
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER = 2,
    };

    /// <summary>
    /// Laid out like MB_INDEX without DIR: MODE at 2, two-byte SPEED1 and SPEED2 at 3 and 5, and
    /// the colour block from 7.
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
        B = 10,
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    };

    #region Enter 
    /// <summary>
    /// Same names and values 1..5 as ME_MODE_CMD.
    /// </summary>
    public enum ME_MODE
    {
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5,
    }
    /// <summary>
    /// ME_ALL_STEP at 3 takes two bytes, so KEY_COL follows at 5. ROLL_DELAY at 14 leaves four
    /// bytes before STEP at 18, the width of the UInt32 rollDelay in ME_CustomStruct.
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        ME_CMD = 2,
        ME_ALL_STEP = 3,
        KEY_COL = 5,
        KEY_ROW = 6,
        IS_LOCK = 7,

        MODE = 8,
        IS_CUSTOM_RGB = 9,

        LED_R = 10,
        LED_G = 11,
        LED_B = 12,

        IS_ROLL = 13,
        ROLL_DELAY = 14,

        STEP = 18,
    };

    public enum ME_MODE_CMD
    {
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5,
    };
    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F
    };
    /// <summary>
    /// 12 is the byte count ahead of key in MixEnterStruct: crc_value 4 + allStep 2 + five mode and
    /// colour bytes + nullD 1 = 12.
    /// </summary>
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 12,
    };
    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F
    }

    /// <summary>
    /// SINGLE through PROG are ME_MODE_CMD values plus 0x10: SINGLE 1 becomes 0x11, and CUSTOM 5
    /// lines up with PROG 0x15. 0x16 and 0x17 are not members.
    /// </summary>
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE = 0x11,
        AREA = 0x12,
        LAZER = 0x13,
        RIPPLE = 0x14,
        PROG = 0x15,

        IMPORT = 0x18,
        EXPORT = 0x19,

        RESET = 0x1A,
        LOCK = 0x1B,
        SELECTOR_RETURN = 0x1C,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    #endregion
    #region Circle

    /// <summary>
    /// MODE sits at 3, not at 2 as in MB_INDEX and MA_INDEX, and offset 2 has no member. From
    /// SPEED1 at 4 onward the offsets equal MB_INDEX's.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,

        MODE = 3,

        SPEED1 = 4,     //两字节
        SPEED2 = 6,     //两字节

        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11,
    }

    /// <summary>
    /// MixCircle does not declare its fields in this numeric order: APM_GRADIENT is 1, but
    /// apmGradient is its fifth mode field.
    /// </summary>
    public enum MC_MODE_CMD
    {
        APM_GRADIENT = 1,
        APM_STREAM = 2,
        BREATH = 3,
        GRADIENT = 4,
        STREAM = 5,
        STAR = 6,
        NORMALLY = 7,
        BLINK = 8,
        APM_REPTILE = 9,
        TIMER = 10,
        BUMP = 11,
        LAZER = 12,
        HORSE = 13,
    }

    /// <summary>
    /// Entries are not MC_MODE_CMD plus 0x10: MC_APM_STREAM is 0x11 while APM_STREAM is 2. Entries
    /// reach 0x1D, the SUB_CLOSE value elsewhere, so this enum's closing codes sit at 0xFD..0xFF.
    /// </summary>
    public enum MixCirclePageCmd {
        OPEN = 0x10,
        MC_APM_STREAM = 0x11,
        MC_STREAM = 0x12,
        MC_APM_GRADIENT = 0x13,
        MC_BREATH = 0x14,
        MC_GRADIENT = 0x15,
        MC_STAR = 0x16,
        MC_NORMALLY = 0x17,
        MC_BLINK = 0x18,
        MC_APM_REPTILE = 0x19,
        MC_TIMER = 0x1A,
        MC_BUMP = 0x1B,
        MC_LAZER = 0x1C,
        MC_HORSE = 0x1D,

        SUB_CLOSE = 0xFD,
        SUB_CLOSE_OVER = 0xFE,
        CLOSE = 0xFF,
    };

    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MC_TimerPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MC_BumpPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };
    public enum MC_LazerPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MC_HorsePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    };

    #endregion

    /// <summary>
    /// NULL = 0 is what default(NaviPageCMD) and a fresh field of this type hold. FACTORY_RESET
    /// 0xCC and IAP_MODE 0xDD equal the MASTER_CMD members of the same names.
    /// </summary>
    public enum NaviPageCMD {
        NULL=0,

        OPEN = 0x10,
        KEY_PROG = 0x11,
        MIX_BUTTOM = 0x12,
        MIX_ATTACH = 0x13,
        MIX_TOP = 0x14,
        MIX_ENTER = 0x15,
        MIX_CIRCLE = 0x16,
        COMBO_KEY_PROG=0x17,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
        SETTING=0xAA,
        FACTORY_RESET = 0XCC,
        IAP_MODE = 0XDD,
        LANGUAGE=0xFD,
        ABOUT=0xFE,
        TEST=0xFF,
    };
    #endregion
    #endregion

    /// <summary>
    /// RESET is 0x1B here, but 0x1A in MixEnterPageCmd, which uses 0x1B for LOCK.
    /// </summary>
    public enum MixTopPageCmd {
        OPEN = 0x10,
        NORMALLY = 0x11,
        BREATH = 0x12,
        GRADIENT = 0x13,

        IMPORT = 0x18,
        EXPORT = 0x19,

        RESET = 0x1B,
        SELECTOR_RETURN=0x1C,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// DC, DC_PLUS and PWM take 0x21..0x23, above CLOSE.
    /// </summary>
    public enum SettingPageCmd {
        OPEN = 0x10,
        CLOSE = 0x1F,

        DC = 0x21,
        DC_PLUS = 0x22,
        PWM = 0x23,
    }

    /// <summary>
    /// 0x14 and 0x15 are not members. ME_CustomPageCMD uses them for MOUSE_HOOK_PAUSE and
    /// MOUSE_HOOK_RESUME and otherwise has the same codes.
    /// </summary>
    public enum ProgModePageCmd {

        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F
    }
    public enum ModModePageCmd {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    };

    public enum MediaModePageCmd {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    };

    /// <summary>
    /// Values overlap INIT_CMD with other names, such as 0x02 DEV here versus KEY_M1_INIT there, so
    /// the enum to decode with depends on context. Each *_OP and *_ED pair takes consecutive
    /// values: 0xE1/0xE2, 0xF1/0xF2 and 0xF3/0xF4.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0XC1,
        KEY_M2_CRC = 0XC2,
        CBK_CRC = 0XC3,
        ME_CRC = 0XC5,
        DRIVER_INIT = 0X00,
        SLAVE_INIT = 0X01,
        DEV = 0X02,
        KEY_LAYER = 0X0C,
        KEY = 0X03,
        KEY_SEQ = 0X04,
        CBK = 0X0D,
        CBK_SEQ = 0X0E,
        MB = 0X05,
        MB_EQ = 0X06,
        MA = 0X07,
        MT = 0X08,
        ME = 0X09,
        ME_SEQ = 0X0A,
        MC = 0X0B,

		G24_SET = 0X0F,
        ASSOCIATE_CMD = 0xAB,
        BAT = 0XB1,
        HOOK_OP = 0XE1,
        HOOK_ED = 0XE2,
        DRIVER_OP = 0XF1,
        DRIVER_ED = 0XF2,
        FN_OP = 0XF3,
        FN_ED = 0XF4,
        PLAY_NEXT = 0XF5,
        PLAY_PREVIOUS = 0XF6,
        PLAY_PAUSE = 0XF7,
        SAVE_END = 0XFE,
        FACTORY_RESET = 0XCC,
        IAP_MODE = 0XDD,
        LAG_TEST = 0XDE
    }
    #region EQ

    #endregion

    /// <summary>
    /// MOD, PROG and MEDIA are KEY_MODE plus 0x11: MOD 0 becomes 0x11 and MEDIA 2 becomes 0x13.
    /// </summary>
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

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// IMPORT and EXPORT are 0x20 and 0x21 here, above CLOSE. FullKeyProgPageCmd puts them at 0x18
    /// and 0x19.
    /// </summary>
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

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,

        IMPORT = 0x20,
        EXPORT = 0x21,
    }

    public enum FullKeyMemory
    {
        KEY_M1 = 0,
        KEY_M2 = 1,
    }

    /// <summary>
    /// Members take implicit values 0, 1 and 2, so inserting a member before Media would change
    /// Media's value.
    /// </summary>
    public enum FullKeyPageType
    {
        Mod,
        Prog,
        Media,
    }

    #region BAT

    /// <summary>
    /// The level sits at offset 2, right after the two bytes other index enums name PACK_HEAD and
    /// MASTER.
    /// </summary>
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2,
    }

    #endregion

    #region 1000 help

    /// <summary>
    /// Each value has exactly one bit set (0x02, 0x04, 0x08, 0x10), so no two codes share a bit.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0X02,
        HAND = 0X04,
        MASTER_PROC = 0X08,
        FAST_INFO = 0X10,
    }
    /// <summary>
    /// Offsets run without gaps from 2 to 19. ME_ARGB_SPEED takes 10-11 and ME_SPREAD_SPEED takes
    /// 12-13.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        DEV_MODE = 2,
        KEY_MEM_NUM = 3,
        BRIGHT = 4,
        LIGHT_MODE = 5,

        MC_BRIGHT = 6, //灯环亮度  int 
        MC_IS_SYNC = 7, //灯环是否同步 int
        MULTIPLEX_CONFIG = 8, //复用配置字段
        KEY_DELAY = 9,

        ME_ARGB_SPEED = 10,     //两字节
        ME_SPREAD_SPEED = 12,     //两字节

        MT_BREATH_SPEED = 14,
        MT_GRADIENT_SPEED = 15,

        MULTIPLEX_CONFIG2 = 16,     //复用配置字段 用于设置一些开关组合功能 bit1: 上下翻页功能 bit2: 左右翻页功能
        MULTIPLEX_CONFIG3 = 17,

        FN_MB_MODE = 18,    //音乐键+fn灯模式 0x00~0xff   参考MB_MODE_CMD 

        FN_MC_MODE = 19,    //灯环+fn灯模式 0x00~0XFF
    }

    /// <summary>
    /// DI_SERIAL_NUM at 2 leaves six bytes, 2..7, before DI_ROM_VER at 8.
    /// </summary>
    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM=2,
        DI_ROM_VER=8,
    }

    public enum G24_INDEX
    {
        PACK_HEAD=0,
        MASTER=1,
        CHANNEL=2,
    }

    public enum ASSOCIATE_CMD_INDEX
    {
        PACK_HEAD=0,
        MASTER=1,
        IS_FORCE_SET=2,
        ASSOCIATE_MODE=3,
    }

    /// <summary>
    /// FC_EQ_STREAM_SPEED at 5 runs two bytes up to 7. FC_EQ_SPEC_GAIN at 11 leaves six bytes
    /// before 17, the same count as spec_gain1..spec_gain6 in MB_Eq.
    /// </summary>
    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 2,
        FC_MB_ACTIVE = 3,
        FC_MB_MODE = 4,
        FC_EQ_STREAM_SPEED = 5,
        FC_EQ_SPEC_SPEED = 7,   //两字节
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN = 10,
        FC_EQ_SPEC_GAIN = 11,

        FC_LIGHT_SYNC_ACTIVE = 17,

        FC_ROM_VERSION = 18,

    }

    /// <summary>
    /// 8 is the size of the two UInt32 fields, crcValue and allStep, that precede key in
    /// FullKeyProgStruct.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8, 
    }

    /// <summary>
    /// 8 is the CBKProgStruct header: crc_value 4 + allStep 2 + nullA 1 + key_cnt 1.
    /// </summary>
    public enum CBKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8,
    }

    #region Combo

    /// <summary>
    /// Numbered 1..8 with no 0 member.
    /// </summary>
    public enum CBK_CMD {
        CBK_TRIG1_SET=1,
        CBK_TRIG2_SET = 2,
        CBK_SET = 3,
        CBK_REMOVE = 4,
        CBK_IMPORT = 5,
        CBK_IMPORT_START = 6,
        CBK_IMPORT_GET = 7,
        CBK_CLEAR = 8,
    }

    /// <summary>
    /// ALL_STEP at 3 takes two bytes, so CNT follows at 5. TRIG and MODE share offset 8. From 9 on,
    /// the MOD_*, PROG_* and MEIDA_* offsets equal their KEY_PROG_INDEX counterparts.
    /// </summary>
    public enum CBK_CFG_INDEX {
        PACK_HEAD = 0,
        MASTER = 1,
        CMD = 2,
        ALL_STEP = 3,      //两字节
        CNT = 5,
        NUM = 6,
        ACTIVED = 7,
        TRIG = 8,

        MODE = 8,
        MOD_TYPE = 9,

        MOD_DES_ROW = 10,
        MOD_DES_COL = 11,
        MOD_DES_MOUSE_BUTTON = 10,
        MOD_DES_MOUSE_X = 11,   //两字节
        MOD_DES_MOUSE_Y = 13,   //两字节
        MOD_DES_MOUSE_WHEEL = 15,

        MOD_MODE = 16,
        MOD_HOT_INTERVAL = 17,  //两字节

        PROG_STEP = 9,
        PROG_IS_ROLL = 11,
        KEY_IS_COMBO_MODE = 12,
        PROG_ROLL_DELAY = 13,    //两字节

        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11,
    }

    /// <summary>
    /// Codes 0x10..0x13, 0x16, 0x17 and 0x1F equal ProgModePageCmd's. The remaining entries fill
    /// 0x18..0x1D.
    /// </summary>
    public enum CBKTrigPageCmd {
        OPEN=0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLEAR= 0x18,
        NEXT = 0x19,
        MOD = 0x1A,
        PROG = 0x1B,
        MEDIA = 0x1C,
        SELECTOR_RETURN = 0x1D,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Same value, 8, as CBKP_OFFSET.
    /// </summary>
    public enum CBKProgStructOffset
    {
        INIT_STRUCT_OFFSET = 8,
    };
    #endregion

    #endregion
    #region 1100
    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3,
    }
    #endregion

    #region 1200
    /// <summary>
    /// LAG_TEST is 0x12 here, while the MASTER_CMD member of that name is 0xDE.
    /// </summary>
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID = 0x11,
        LAG_TEST = 0x12,
        CLOSE = 0x1F,
    }
    #endregion
}
