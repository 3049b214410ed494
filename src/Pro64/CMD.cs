/*
 * Defines command codes, packet position names, mode numbers and data structs for this namespace;
 * nothing here runs. Page command enums follow one scheme: OPEN is 0x10 and CLOSE is 0x1f,
 * SUB_CLOSE is 0x1d and SUB_CLOSE_OVER is 0x1e where present, and actions are numbered from 0x11.
 * Several INDEX enums mirror a struct's field order, so a field's offset plus a fixed start gives
 * its packet position. Related enums often number the same area differently, as INIT_CMD and
 * MASTER_CMD do, so a value from one cannot stand in for the other.
 */
namespace RenraDex.Keyboard.Pro64
{

    public enum AboutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 0x02,
    }
    public enum CRC_INDEX
    {
        CRC_LAYER = 0x2,
        CRC_VALUE = 0x3
    }

    /// <summary>
    /// Each DevCfg field through mtGradientSpeed sits at its struct offset plus 2: devMode at
    /// offset 0 maps to DEV_MODE 2, and meArgbSpeed at offset 8 maps to 0xa. Each ushort speed
    /// takes two positions, which is why ME_SPREAD_SPEED is 0xc and MT_BREATH_SPEED is 0xe. Nothing
    /// is named at 0x10.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        DEV_MODE = 0x2,
        KEY_MEM_NUM = 0x3,
        BRIGHT = 0x4,
        LIGHT_MODE = 0x5,
        MC_BRIGHT = 0x6,
        MC_IS_SYNC = 0x7,
        MULTIPLEX_CONFIG = 0x8,
        KEY_DELAY = 0x9,
        ME_ARGB_SPEED = 0xa,
        ME_SPREAD_SPEED = 0xc,
        MT_BREATH_SPEED = 0xe,
        MT_GRADIENT_SPEED = 0xf,
        FN_MB_MODE = 0x11,
        FN_MC_MODE = 0x13
    }
    /// <summary>
    /// Natural alignment places the ushort speeds at offsets 8 and 10 and the last four bytes at 12
    /// to 15, so the struct spans 16 bytes.
    /// </summary>
    public struct DevCfg
    {
        public byte devMode;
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
        public byte syncActiveMode;
        public byte nullA;
    }
    /// <summary>
    /// FC_EQ_STREAM_SPEED through FC_EQ_SPEC_GAIN follow MB_Eq from stream_speed on: two-position
    /// speeds at 5 and 7, spec_count at 9 and main_gain at 0xA. The six spec gains then take 0xB to
    /// 0x10, so FC_LIGHT_SYNC_ACTIVE lands on 0x11.
    /// </summary>
    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 0x02,
        FC_MB_ACTIVE = 0x3,
        FC_MB_MODE = 0x4,
        FC_EQ_STREAM_SPEED = 0x5,
        FC_EQ_SPEC_SPEED = 0x7,
        FC_EQ_SPEC_COUNT = 0x9,
        FC_EQ_MAIN_GAIN = 0xA,
        FC_EQ_SPEC_GAIN = 0xB,
        FC_LIGHT_SYNC_ACTIVE = 0x11,
        FC_ROM_VERSION = 0x12,
    }

    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x8
    }


    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,
        MOD = 0x11,
        PROG,
        MEDIA,
        RESET = 0x15,
        LOCK,
        SELECTOR_RETURN,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE = 0x1f
    }

    /// <summary>
    /// key is a reference to a two-dimensional array. It is null in a default instance and has to
    /// be allocated before indexing. Copying the struct copies only the reference, so both copies
    /// share the same KeyStruct elements.
    /// </summary>
    public struct FullKeyProgStruct
    {
        public uint crcValue; //计算校验值
        public uint allStep;// 整个包中的总Step ，for循环采用这个字段判断是否结束
        public KeyStruct[,] key;//一个完整按键结构体， 包含 按键模式 / 是否锁定 / 三套按键结构体
    }

    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08
    }

    /// <summary>
    /// Members are out of numeric order, so the implicit values are easy to misread.
    /// KEY_M2_CRC_INIT is 0xc2, and from KEY_M1_INIT 2 the values run through KEY_M1_SEQ_INIT 3,
    /// KEY_M2_INIT 4, KEY_M2_SEQ_INIT 5, MB_INIT 6, MT_INIT 7 and ME_INIT 8. MC_INIT 9, ME_SEQ_INIT
    /// 0xa, MA_INIT 0xb and LAYER_KEY_INIT 0xc follow.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xc1,
        KEY_M2_CRC_INIT,
        ME_CRC_INIT = 0xc5,
        INIT_START = 0,
        DEV_INFO = 0xF0,
        DEV_INIT = 0x1,
        LAYER_KEY_INIT = 0xc,
        KEY_M1_INIT = 0x2,
        KEY_M1_SEQ_INIT,
        KEY_M2_INIT,
        KEY_M2_SEQ_INIT,
        MB_INIT,
        MT_INIT,
        ME_INIT,
        ME_SEQ_INIT = 0xa,
        MC_INIT = 0x9,
        MA_INIT = 0xb,
        INIT_END = 0xFE,
        DRIVER_SLAVE_TEST = 0xEE
    }

    /// <summary>
    /// The total and current pack counts take two positions each (3 and 5), the last pack size
    /// takes one at 7, and data starts at 8.
    /// </summary>
    public enum INIT_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        INIT_MODE = 0x2,
        INIT_ALL_PACK_CNT = 0x3,
        INIT_CUR_PACK_CNT = 0x5,
        INIT_LAST_PACK_SIZE = 0x7,
        INIT_DATA = 0x8,
    }

    /// <summary>
    /// KEY_LAYER1_ACTIVE, LAYER_KEY_ROW and LAYER_KEY_COL at 3 to 5 follow layer_key_t's
    /// is_actived, row and col order, each at its struct offset plus 3.
    /// </summary>
    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        KEY_LAYER = 2, //当前按键层
        KEY_LAYER1_ACTIVE = 3, //第二按键层是否激活
        LAYER_KEY_ROW = 4, //第二层组合摁键时的 指定按键
        LAYER_KEY_COL = 5  //第二层组合摁键时的指定按键
    }
    /// <summary>
    /// Holds overlapping layouts. Position 6 is KEY_TYPE, KEY_STEP and MEIDA_BYTE; 7 is DES_ROW and
    /// MEIDA_DATA; 8 is DES_COL, KEY_IS_ROLL and MEIDA_UP_CLEAR; 9 and 0xa are shared as well, so
    /// converting a value back to a name may return any of them. From KEY_TYPE to KEY_HOT_INTERVAL,
    /// each position is a ModeKeyStruct field offset plus 6: type 0 maps to 6, mouseX 4 maps to 10
    /// and interval 10 maps to 16.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        KEY_CMD_TYPE = 0x2,
        /// <summary>
        /// KEY_HOT_INTERVAL at 16 leaves two positions before this one.
        /// </summary>
        KEY_ALL_STEP = 18,
        KEY_ROW = 0x3, //按键横坐标
        KEY_COL = 0x4,//按键纵坐标
        KEY_MODE = 0x5,// 按键模式
        KEY_TYPE = 0x06,// 按键类型， 一体/左右
        DES_ROW = 7,// 映射目的横坐标
        DES_COL = 8,//映射目的纵坐标
        DES_MOUSE_BUTTON = 9, //Mouse
        DES_MOUSE_X = 10,
        DES_MOUSE_Y = 12,
        DES_MOUSE_WHEEL = 14,
        MODE = 15,
        KEY_HOT_INTERVAL = 16,
        KEY_STEP = 0x06,
        KEY_IS_ROLL = 0x08,
        PROG_NULL = 0x9,
        KEY_ROLL_DELAY = 0xa,
        MEIDA_BYTE = 0x6,
        MEIDA_DATA = 0x7,
        MEIDA_UP_CLEAR = 0x8,
        MEIDA_NULL = 0x09
    }
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1f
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
    /// Implicit values run from 0 to 4 in declared order, so inserting a member shifts every later
    /// one.
    /// </summary>
    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD,
        MT_INIT_CMD,
        ME_INIT_CMD,
        MEC_SEQ_INIT_CMD,
        EQ_INIT_CMD,
    }

    /// <summary>
    /// Shares the CRC codes 0xc1, 0xc2 and 0xc5 with INIT_CMD, but the area codes differ: MT is 8
    /// here and MT_INIT is 7, MC is 0xb here and MC_INIT is 9. Implicit members follow their
    /// anchors: HOOK_ED is 0xe2, and DRIVER_ED through PLAY_PAUSE run 0xf2 to 0xf7.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xc1,
        KEY_M2_CRC,
        ME_CRC = 0xc5,
        DRIVER_INIT = 0, //驱动初始化
        SLAVE_INIT = 1,
        DEV = 0x2,
        KEY_LAYER = 12,
        KEY = 0x3,
        KEY_SEQ = 0x4,
        MB = 0x5,
        MB_EQ = 0x6,
        MA = 0x7,
        MT = 0x8,
        ME = 0x9,
        ME_SEQ = 0xa,
        MC = 0xb,
        BAT = 0xb1,
        HOOK_OP = 0xe1,
        HOOK_ED,
        DRIVER_OP = 0xf1,
        DRIVER_ED,
        FN_OP,
        FN_ED,
        PLAY_NEXT,
        PLAY_PREVIOUS,
        PLAY_PAUSE,
        SAVE_END = 0xFE,
        /// <summary>
        /// These two values match NaviPageCMD.FACTORY_RESET and NaviPageCMD.IAP_MODE (0xcc and
        /// 0xdd).
        /// </summary>
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD
    }

    /// <summary>
    /// SPEED1 at 3 and SPEED2 at 5 take two positions each, as the ushort speed fields do.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        MODE = 0x2,
        SPEED1 = 0x3,
        SPEED2 = 0x5,
        IS_CUSTOM_RGB = 0x7,
        R = 0x8,
        G = 0x9,
        B = 0xa
    }

    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    public enum MA_MODE_CMD
    {
        RIPPLE = 0x1,
        LASER
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    public struct MB_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }


    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    /// <summary>
    /// The gains are sbyte, so each holds -128 to 127. Natural alignment puts stream_speed at 2,
    /// spec_speed at 4, spec_count at 6, main_gain at 7 and the spec gains at 8 to 13, for 14
    /// bytes.
    /// </summary>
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
    /// Breaks the usual scheme: SET_RECORD_DEVICE is 1, and EQ_EXT_RESET is 30 (0x1e), the value
    /// SUB_CLOSE_OVER takes in other page enums.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x1,
        EQ_EXT_RESET = 30,
        CLOSE = 0x1f,
        TEST_ADD = 0xE0,
    }


    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }
    /// <summary>
    /// EQ_MODE to EQ_SPEC_GAIN reuse positions 7 to 0xa, the same ones as IS_CUSTOM_RGB, R, G and
    /// B, so the two groups describe alternative contents after SPEED2.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        MODE = 0x2,
        SPEED1 = 0x3,
        SPEED2 = 0x5,
        IS_CUSTOM_RGB = 0x7,
        R = 0x8,
        G = 0x9,
        B = 0xa,

        EQ_MODE = 0x7,
        EQ_BUTTOM_MODE = 0x8,
        EQ_MAIN_GAIN = 0x9,
        EQ_SPEC_GAIN = 0xa,
    }


    public struct MB_Light
    {
        public ushort speed1;
        public ushort speed2;
    }


    /// <summary>
    /// Mode order differs from MixButtomPageCmd: BREATH is 3 here but MB_BREATH is 18 there, and
    /// NORMALLY is 2 here but MB_NORMALLY is 21. A page command therefore is not the mode plus a
    /// fixed offset.
    /// </summary>
    public enum MB_MODE_CMD
    {
        EQ = 0x1,
        NORMALLY,
        BREATH,
        GRADIENT,
        STREAM,
        STAR,
        ROLL,
        RIPPLE,
        WIND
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
        OPEN = 0x10,
        CLOSE = 0x1f
    }


    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }


    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }


    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }


    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }


    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }


    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }


    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }


    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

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
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    /// <summary>
    /// Follows the same field sequence as MA_INDEX and MB_INDEX, shifted one position later: MODE
    /// is at 3 and nothing is named at 2.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        MODE = 0x3,
        SPEED1 = 0x4,
        SPEED2 = 0x6,
        IS_CUSTOM_RGB = 0x8,
        R = 0x9,
        G = 0xa,
        B = 0xb
    }

    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
    }


    /// <summary>
    /// Implicit values run from APM_GRADIENT 1 to APM_REPTILE 9. MixCirclePageCmd lists the modes
    /// in another order, so MC_BREATH there is 20 while BREATH here is 3.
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
        APM_REPTILE
    }


    public struct MC_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }


    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }

    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
    }


    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f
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
        CLOSE = 0x1f
    }

    public enum ME_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        ME_CMD = 0x2,
        ME_ALL_STEP = 0x3,
        KEY_COL = 0x5,
        KEY_ROW = 0x6,
        IS_LOCK = 0x7,
        MODE = 0x8,
        IS_CUSTOM_RGB = 0x9,
        LED_R = 0xa,
        LED_G = 0xb,
        LED_B = 0xc,
        IS_ROLL = 0xd,
        ROLL_DELAY = 0xe,
        STEP = 0x12
    }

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


    public enum ME_MODE_CMD
    {
        SINGLE = 0x1,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM
    }


    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1f
    }

    public enum ME_OFFSET
     {
        INIT_STRUCT_OFFSET = 0xc
     }

    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1f
    }
    /// <summary>
    /// COL comes before ROW here, while KEY_PROG_INDEX and KEY_LAYER_CONFIG_INDEX put row first.
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        COL = 0x2,
        ROW = 0x3,
        REGION = 0x4,
        ACTIVE = 0x5,
        MODE = 0x6,
        R = 0x7,
        G = 0x8,
        B = 0x9
    }
    /// <summary>
    /// Two three-byte MT_Light colours follow the two state bytes, for 8 bytes with no padding.
    /// </summary>
    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }

    public struct MT_Light
    {
        public byte r;
        public byte g;
        public byte b;
    }
    public enum MT_MODE_CMD
    {
        NORMALLY = 0x1,
        BREATH,
        GRADIENT
    }
    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1f
    }
    public enum MediaModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1f
    }
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE,
        MA_LASER,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1f
    }
    public struct MixButtom
    {
        public byte mode;// 模式
        public byte nullA;// 兼容
        public MB_Eq eq;// eq
        public MB_Normally normally; // 常亮
        public MB_Breath breath;// 呼吸
        public MB_Light gradient; // 渐变
        public MB_Light stream;// 拖尾
        public MB_Light star;// 星星
        public MB_Light roll; //滚动
        public MB_Light ripple;// 波纹
        public MB_Light wind;// 风轮
    }
    public enum MixButtomPageCmd
    {
        OPEN = 16,
        MB_EQ = 17,
        MB_BREATH,
        MB_STREAM,
        MB_STAR,
        MB_NORMALLY,
        MB_GRADIENT,
        MB_ROLL,
        MB_RIPPLE,
        MB_WIND,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE = 0x1f,
        DC = 0x21,
        DC_PLUS,
        PWM
    }
    public struct MixCircle
    {
        public byte mode;// 模式
        public byte nullA;// 兼容
        public MC_Breath breath;//呼吸
        public MC_Light gradient; // 无畏渐变
        public MC_Light stream;// 无畏拖尾
        public MC_Light star;// 无畏烟花
        public MC_Light apmGradient;// apm渐变
        public MC_Light apmStream;// apm拖尾
        public MC_Normally normally; // 常亮
        public MC_Breath blink; //闪烁
        public MC_Breath apm_reptile;//爬行
    }
    public enum MixCirclePageCmd
    {
        OPEN = 16,
        MC_APM_STREAM = 17,
        MC_STREAM,
        MC_APM_GRADIENT,
        MC_BREATH,
        MC_GRADIENT,
        MC_STAR,
        MC_NORMALLY,
        MC_BLINK,
        MC_APM_REPTILE,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE = 0x1f
    }
    /// <summary>
    /// SINGLE to RIPPLE equal ME_MODE_CMD plus 0x10 (SINGLE 1 becomes 0x11, RIPPLE 4 becomes 0x14),
    /// and PROG at 0x15 lines up with CUSTOM 5. RESET, LOCK and SELECTOR_RETURN are 0x1a to 0x1c
    /// here but 0x15 to 0x17 in FullKeyProgPageCmd.
    /// </summary>
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE,
        AREA,
        LAZER,
        RIPPLE,
        PROG,
        RESET = 0x1a,
        LOCK,
        SELECTOR_RETURN,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE = 0x1f
    }

    /// <summary>
    /// led is an array reference: it is null by default and shared between copies of the struct.
    /// </summary>
    public struct MixTop
    {
        public MT_Led[,] led;
    }
    /// <summary>
    /// NORMALLY, BREATH and GRADIENT equal MT_MODE_CMD plus 0x10 (0x11 to 0x13).
    /// </summary>
    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY,
        BREATH,
        GRADIENT,
        RESET = 0x1b,
        SELECTOR_RETURN,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE = 0x1f
    }
    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1f
    }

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
    }

    /// <summary>
    /// KEY_PROG to MIX_CIRCLE run from 0x11 to 0x16, and NULL at 0 gives default(NaviPageCMD) a
    /// name.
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
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE = 0x1f,
        FACTORY_RESET = 0xcc,
        IAP_MODE = 0xdd,
        LANGUAGE = 0xfd,
        ABOUT = 0xfe,
        TEST = 0xff
    }

    /// <summary>
    /// RECORD (0x12) and COMPLETE (0x13) follow SAVE. 0x14 and 0x15 are skipped, so APPLY_DELAY and
    /// CANCEL_DELAY keep the values 0x16 and 0x17 they have in ME_CustomPageCMD.
    /// </summary>
    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY,
        CLOSE = 0x1f
    }

    /// <summary>
    /// STEP_COL and STEP_MOUSE both equal 0x11, and the step interval spans 0xc to 0xf before
    /// STEP_TYPE.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0x0,
        MASTER = 0x1,
        MODE = 0x2,
        ALL_PACK_CNT = 0x3,
        CUR_PACK_NUM = 0x5,
        LAST_PACK_STEP = 0x7,
        KEY_COL = 0x8,
        KEY_ROW = 0x9,
        ALL_STEP = 0xa,
        STEP_INTERVAL = 0xc,
        STEP_TYPE = 0x10,
        STEP_COL = 0x11,
        STEP_ROW = 0x12,
        STEP_MOUSE = 0x11,
        STEP_STATUS = 0x13
    }

    public enum conn_mode_t
    {
        USB_MODE = 15,
        BLE_MODE1 = 0,
        BLE_MODE2 = 1,
    }
    //按键层状态
    public struct layer_key_t
    {
        public byte is_actived; //是否激活
        public byte row; //该层所控制的键值
        public byte col; //该层所控制的键值
        public byte nullA; //兼容数据
    }

    /// <summary>
    /// Masking a value with POWER_MODE_BIT leaves 0x00 (HIGH_POWER_MODE) or 0x10 (LOW_POWER_MODE),
    /// while POWER_INVALID (0xF0) is distinct only as a whole value.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10,
    }
}
