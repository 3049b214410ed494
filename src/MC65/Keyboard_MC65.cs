/*
 * Declares byte positions, command codes and settings structs for a packet protocol and for page
 * commands; there are no methods. The *_INDEX enums say where a field sits in a packet, with
 * PACK_HEAD 0 and MASTER 1 wherever they are named. The *_CMD and *_MODE enums give the codes
 * written there, and the structs hold per-mode settings. Many values come from implicit
 * increments, so inserting or reordering a member shifts every later value. Some enums give one
 * value two names, so a switch over them cannot label both. Page enums mostly open at 0x10 and
 * close at 0x1F.
 */
using System;

namespace RenraDex.Keyboard.MC65
{
    #region 基础键鼠功能定义

    #region 数据协议
    /// <summary>
    /// Codes 1–8 follow declaration order. ALL_SET, ALL_RESET, ALL_DATA_START and ALL_DATA_GET are
    /// 5–8 here, while PROG_CMD's same-named entries are 3–6, so a value cast between the two enums
    /// lands on a different name.
    /// </summary>
    public enum MT_CMD
    {
        SINGLE = 0x01,
        ROW = 0x02,
        WASD = 0x03,
        ARROW = 0x04,

        ALL_SET = 0x05,
        ALL_RESET = 0x06,
        ALL_DATA_START = 0x07,
        ALL_DATA_GET = 0x08
    }
    /// <summary>
    /// Implicit members count up from PACK_HEAD: MASTER 1, CMD_TYPE 2, COL 3, ROW 4, ACTIVE 5, MODE
    /// 6. The explicit A = 7 continues that run, so A, R, G, B fill 7–10 in the same order as
    /// MT_Light's fields. ACTIVE and MODE precede them as actived and mode precede the lights in
    /// MT_Led.
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        CMD_TYPE,
        COL,
        ROW,
        ACTIVE, //WASD, ARROW
        MODE,

        //数据位
        A = 7,
        R = 8,
        G = 9,
        B = 10
    }
    public enum MT_MODE_CMD
    {
        NORMALLY = 0x01,
        BREATH,
        GRADIENT,
    }
    #endregion

    //基础键盘灯光数据结构
    [Serializable]
    public struct MT_Light
    {
        public byte a;
        public byte r;
        public byte g;
        public byte b;
    };

    [Serializable]
    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    };

    public struct MixTop
    {
        /// <summary>
        /// In default(MixTop) this array is null. It must be allocated with both dimensions before
        /// any element is touched, and each new element then starts with every byte zero.
        /// </summary>
        public MT_Led[,] led;
    }

    #endregion

    #region MA
    /// <summary>
    /// Follows MB_INDEX without the DIR position, so each field after MODE is one lower: SPEED1 3,
    /// SPEED2 5, IS_CUSTOM_RGB 7, R/G/B 8–10. The gaps after SPEED1 and SPEED2 leave two positions
    /// for each speed.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE = 0x2,

        SPEED1 = 0x03,
        SPEED2 = 0x05,
        IS_CUSTOM_RGB = 0x07,
        R = 0x8,
        G = 0x9,
        B = 0xA,
    }

    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER,
    }
    #endregion

    #region MB
    /// <summary>
    /// Implicit numbering runs NONE 0, EQ 1, NORMALLY 2 … HELIX 23, then DARK jumps to 0xFE.
    /// MixButtomPageCmd lists the modes in a different order (MB_EQ 0x11 but MB_BREATH 0x12 for
    /// BREATH 3), so a page command cannot be turned into a mode by subtracting a constant.
    /// </summary>
    public enum MB_MODE_CMD
    {
        NONE = 0,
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
        DARK = 0xFE,
    }

    /// <summary>
    /// The EQ_* members reuse positions 8–11 held by IS_CUSTOM_RGB, R, G and B. One packet position
    /// therefore carries either a color field or an EQ field, and a switch over MB_INDEX cannot
    /// have case labels for both names of a value.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE,

        DIR = 0x3,
        SPEED1 = 0x04,
        SPEED2 = 0x06,
        IS_CUSTOM_RGB = 0x08,
        R = 0x9,
        G = 0xA,
        B = 0xB,

        EQ_MODE = 0x08,
        EQ_BUTTOM_MODE,
        EQ_MAIN_GAIN,
        EQ_SPEC_GAIN,
    }

    public struct MB_Associate
    {
        public byte mode;
        private byte nullA;
        private byte nullB;
        private byte nullC;
    }

    /// <summary>
    /// The fields are not in packet order: speed1 is last here but sits at offset 4 in MB_INDEX, so
    /// packet bytes have to be placed by MB_INDEX offsets rather than by struct order.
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

    /// <summary>
    /// The gains are sbyte, so each ranges from −128 to 127, unlike the unsigned mode bytes.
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

    public struct MB_Light
    {
        public byte dir;
        public byte r;
        public byte g;
        public byte b;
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

    /// <summary>
    /// The per-mode blocks appear in the same order as MB_MODE_CMD from EQ (1) to HELIX (23). Their
    /// types differ (MB_Eq, MB_Normally, MB_Breath, MB_Light, MB_Associate), so each block has to
    /// be picked by name, not located by mode number. MB_Light is used only for gradient, star and
    /// wind.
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
    #endregion

    #region MC
    /// <summary>
    /// APM_GRADIENT 1 and APM_STREAM 2 come first, then BREATH 3 through HORSE 13. MixCircle
    /// declares breath first and the two apm blocks fifth and sixth, and MixCirclePageCmd puts
    /// APM_STREAM before APM_GRADIENT, so mapping among the three goes by name.
    /// </summary>
    public enum MC_MODE_CMD
    {
        APM_GRADIENT = 1,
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

    /// <summary>
    /// Position 2 has no name and MODE is 3. SPEED1 4, SPEED2 6, IS_CUSTOM_RGB 8 and R, G, B 9–11
    /// equal the MB_INDEX positions.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE = 0x3,

        SPEED1 = 0x04,
        SPEED2 = 0x06,
        IS_CUSTOM_RGB = 0x08,
        R = 0x9,
        G = 0xA,
        B = 0xB,
    }

    /// <summary>
    /// The struct puts isCustomRGB and the colors before the speeds, while MC_INDEX places both
    /// speeds (4 and 6) ahead of IS_CUSTOM_RGB (8).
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
    #endregion

    #region ME
    public enum ME_MODE_CMD
    {
        SINGLE = 0x01,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM
    }

    /// <summary>
    /// ME_MODE_CMD and ME_MODE have identical names and values but are separate types. Converting
    /// between them needs an explicit cast, which keeps the number (CUSTOM is 5 in both).
    /// </summary>
    public enum ME_MODE
    {
        SINGLE = 0x01,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM
    }

    /// <summary>
    /// ME_ALL_STEP 3 is followed by KEY_COL 5, leaving two positions, the width of the ushort
    /// allStep. The implicit run goes from KEY_COL 5 to ROLL_DELAY 14 with the column before the
    /// row. STEP = 18 leaves four positions after ROLL_DELAY, the width of the uint rollDelay in
    /// ME_CustomStruct.
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD = 0,
        MASTER,

        ME_CMD,
        ME_ALL_STEP,

        KEY_COL = 0x05,
        KEY_ROW,
        IS_LOCK,
        MODE,
        IS_CUSTOM_RGB,
        LED_R,
        LED_G,
        LED_B,
        IS_ROLL,
        ROLL_DELAY,
        STEP = 18,
    }

    /// <summary>
    /// 12 equals the bytes MixEnterStruct declares ahead of key: crc_value 4 + allStep 2 + six
    /// single bytes from entireMode to nullA.
    /// </summary>
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 12,
    }

    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
        private uint reserved1;
        private uint reserved2;
        private uint reserved3;
        private uint reserved4;
    }

    /// <summary>
    /// Two bytes, nullA and nullB, sit between mode and isCustomRGB, whereas ME_INDEX puts
    /// IS_CUSTOM_RGB right after MODE. Packet fields must be placed by ME_INDEX offsets, not by
    /// copying struct bytes in order.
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
        /// <summary>
        /// In a default MixEnterStruct this is null and must be allocated before use.
        /// </summary>
        public ME_KeyStruct[,] key;
    }
    #endregion

    #region Monitor
    /// <summary>
    /// FRAME_CUR_PACK_CNT is 1, the same as MASTER, so a switch cannot list both and Enum.ToString
    /// on 1 may return either name. FRAME_DATA is 3, the one position between FRAME_CNT 2 and TYPE
    /// 4. FRAME_ALL_PACK_CNT 7 and PIC_UID 10 are each followed by a two-position gap.
    /// </summary>
    public enum PIC_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 1,
        FRAME_CNT = 2,
        TYPE = 4,
        FRAME_IS_HEAD = 5,
        FRAME_IS_END = 6,
        FRAME_ALL_PACK_CNT = 7,
        FRAME_REMAIN_DATA_SIZE = 9,
        PIC_UID = 10,
        GIF_DELAY = 12,
        FRAME_CUR_PACK_CNT = 1,
        FRAME_DATA = 3,
    }

    public enum PIC_CFG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        IS_FIX,
        LOOP_DELAY,
    }
    #endregion

    #region 按键编程
    public enum PROG_CMD
    {
        PROG_SINGE_SET = 0x01,
        PROG_SINGE_RESET,
        PROG_ALL_SET,
        PROG_ALL_RESET,
        PROG_ALL_DATA_START,
        PROG_ALL_DATA_GET,
    }

    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte isComboMode;
        public ushort rollDelay;
        public byte nullB;
        public byte nullC;
        private uint reserved1;
        private uint reserved2;
        private uint reserved3;
        private uint reserved4;
        private uint reserved5;
        private uint reserved6;
    }

    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
    }

    /// <summary>
    /// The row comes before the column here, while MT_INDEX and ME_INDEX put the column first.
    /// </summary>
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;
    }
    #endregion

    #region 设备
    /// <summary>
    /// USB_MODE is declared first but is 0x0F, while BLE_MODE1 is 0, so default(conn_mode_t) is
    /// BLE_MODE1.
    /// </summary>
    public enum conn_mode_t
    {
        USB_MODE = 0x0F,
        BLE_MODE1 = 0,
        BLE_MODE2 = 1,
    }

    /// <summary>
    /// LOW_POWER_MODE and POWER_MODE_BIT are both 0x10 and HIGH_POWER_MODE is 0, so masking with
    /// POWER_MODE_BIT gives 0x10 for low and 0 for high. Since 0xF0 &amp; 0x10 is 0x10, masking
    /// alone does not tell POWER_INVALID from LOW_POWER_MODE.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10,
    }
    #endregion

    #region 页面命令
    /// <summary>
    /// KEY_PROG 0x11 through MIX_PIC 0x18 count up from OPEN, and SUB_CLOSE, SUB_CLOSE_OVER, CLOSE
    /// are 0x1D–0x1F. LANGUAGE 0xFD makes ABOUT 0xFE and TEST 0xFF, so another implicit member
    /// would be 0x100, which no longer fits a byte.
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
        COMBO_KEY_PROG,
        MIX_PIC,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE,
        SETTING = 0xAA,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        LANGUAGE = 0xFD,
        ABOUT,
        TEST,
    }

    /// <summary>
    /// CLOSE 0x1F is followed by DC 0x21, DC_PLUS 0x22 and PWM 0x23.
    /// </summary>
    public enum SettingPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
        DC = 0x21,
        DC_PLUS,
        PWM,
    }

    /// <summary>
    /// MA_RIPPLE 0x11 and MA_LASER 0x12 are 0x10 plus the matching MA_MODE_CMD values 1 and 2.
    /// </summary>
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE,
        MA_LASER,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE,
    }

    /// <summary>
    /// This and the other one-mode page enums below hold only OPEN 0x10 and CLOSE 0x1F, the same
    /// numbers as NaviPageCMD's OPEN and CLOSE.
    /// </summary>
    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// The mode entries run from MB_EQ 0x11 to MB_HELIX 0x27. This passes through 0x1D–0x1F, which
    /// other page enums use for closing and which here are MB_ASSOCIATE, MB_CROSS and MB_BUMP. This
    /// enum's closing codes are 0xED–0xEF.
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
        SUB_CLOSE = 0xED,
        SUB_CLOSE_OVER,
        CLOSE,
    }

    public enum MB_AssociateAddPageCmd
    {
        OPEN = 0x10,
        SELECT_FILE = 0x12,
        CANCEL,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// ADD 0x11 and APPLAY 0x12 are followed by a gap at 0x13, then DELETE 0x14 to MOVE_DOWN 0x17.
    /// After that SELECTOR_OPEN 0x1B runs on to CLOSE 0x1F.
    /// </summary>
    public enum MB_AssociatePageCmd
    {
        OPEN = 0x10,
        ADD,
        APPLAY,
        DELETE = 0x14,
        CLEAR,
        MOVE_UP,
        MOVE_DOWN,
        SELECTOR_OPEN = 0x1B,
        SELECTOR_RETURN,
        SUB_CLOSE,
        SUB_CLOSE_OVER,
        CLOSE,
    }

    public enum MB_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_BumpPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_CrossPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_DonutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Declared out of numeric order: SET_RECORD_DEVICE 1, STYLE_DYANMIC 2 and STYLE_SLOW 3 lie
    /// below OPEN 0x10. EQ_EXT_RESET 0x1E puts CLOSE at 0x1F, and TEST_ADD is 0xE0.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x01,
        STYLE_DYANMIC,
        STYLE_SLOW,
        EQ_EXT_RESET = 0x1E,
        CLOSE,
        TEST_ADD = 0xE0,
    }

    public enum MB_FpsPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_HelixPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_LadderPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_LovePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_MobaPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RainPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RotationPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_WavePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_WvPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// MC_APM_STREAM 0x11 through MC_HORSE 0x1D count up, so MC_HORSE takes the SUB_CLOSE value of
    /// several other page enums. The closing codes here are 0xFD–0xFF.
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
        SUB_CLOSE = 0xFD,
        SUB_CLOSE_OVER,
        CLOSE,
    }

    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BumpPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_HorsePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_LazerPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_TimerPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// SINGLE 0x11 through PROG 0x15 equal 0x10 plus the ME_MODE value at the same position (SINGLE
    /// 1 … CUSTOM 5). From IMPORT 0x18 the run continues without a gap to CLOSE 0x1F.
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
        SUB_CLOSE,
        SUB_CLOSE_OVER,
        CLOSE,
    }

    public enum ME_CustomPageCMD
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,
        MOUSE_HOOK_PAUSE,
        MOUSE_HOOK_RESUME,
        APPLY_DELAY,
        CANCEL_DELAY,
        CLOSE = 0x1F,
    }

    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    }

    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// NORMALLY, BREATH and GRADIENT are 0x10 plus MT_MODE_CMD's 1–3. RESET is pinned at 0x1B,
    /// leaving 0x1A unnamed after EXPORT 0x19.
    /// </summary>
    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY,
        BREATH,
        GRADIENT,
        IMPORT = 0x18,
        EXPORT,
        RESET = 0x1B,
        SELECTOR_RETURN,
        SUB_CLOSE,
        SUB_CLOSE_OVER,
        CLOSE,
    }

    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    }

    public enum MixPicPageCmd
    {
        OPEN = 0x10,
        SUB_CLOSE = 0xFD,
        SUB_CLOSE_OVER,
        CLOSE,
    }
    #endregion
}
