/*
 * Declares, for the MixSe64 namespace, the packet byte offsets, command and mode codes, page
 * commands and fixed-layout structs for navigation, key programming, the lighting zones and
 * initialization. Every *_INDEX enum here puts PACK_HEAD at 0 and MASTER at 1, and a gap between
 * later members marks a two-byte field. MASTER_CMD and INIT_CMD hold separately numbered codes for
 * the same areas. MixButtom and MixCircle keep one sub-struct per lighting effect. Many names
 * match ones in RenraDex.Keyboard.Mix96 with equal values, so code that imports both namespaces
 * must qualify them.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.MixSe64
{
    public enum NaviPageCMD
    {
        NULL = 0x00,

        OPEN = 0x10,

        KEY_PROG = 0x11,
        MIX_BUTTOM = 0x12,
        MIX_ATTACH = 0x13,
        MIX_TOP = 0x14,
        MIX_ENTER = 0x15,
        MIX_CIRCLE = 0x16,
        COMBO_KEY_PROG = 0x17,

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
    public enum ProgModePageCmd
    {
        OPEN = 0x10,

        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0X16,
        CANCEL_DELAY = 0X17,

        CLOSE = 0x1F,
    }
    public enum SettingPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
        DC = 0x21,
        DC_PLUS = 0x22,
        PWM = 0x23,
    }
    public enum PROG_CMD
    {//media, mod, prog, key
        PROG_SINGE_SET = 0x01,
        PROG_SINGE_RESET = 0x02,
        PROG_ALL_SET = 0x03,
        PROG_ALL_RESET = 0x04,
        PROG_ALL_DATA_START = 0x05,
        PROG_ALL_DATA_GET = 0x06,
    }
    /// <summary>
    /// Values are not grouped by area. DRIVER_INIT is 0x00, the area codes run 0x01–0x0F out of
    /// order (KEY_LAYER 0x0C sits between DEV 0x02 and KEY 0x03), and the CRC codes are 0xC1, 0xC2,
    /// 0xC3 and 0xC5. Lower-case hex such as 0x0f is the same value as 0x0F.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xC1,
        KEY_M2_CRC = 0xC2,
        CBK_CRC = 0xC3,
        ME_CRC = 0xC5,

        DRIVER_INIT = 0x00,

        SLAVE_INIT = 0x01,
        DEV = 0x02,
        KEY_LAYER = 0x0C,
        KEY = 0x03,
        KEY_SEQ = 0x04,

        CBK = 0x0D,
        CBK_SEQ = 0x0E,

        MB = 0x05,
        MB_EQ = 0x06,
        MA = 0x07,

        MT = 0x08,

        ME = 0x09,
        ME_SEQ = 0x0A,

        MC = 0x0B,

        G24_SET = 0x0f,

        ASSOCIATE_CMD = 0xAB,

        BAT = 0xB1,

        HOOK_OP = 0xE1,
        HOOK_ED = 0xE2,
        DRIVER_OP = 0xF1,
        DRIVER_ED = 0xF2,

        FN_OP = 0xf3,
        FN_ED = 0xf4,

        PLAY_NEXT = 0xf5,
        PLAY_PREVIOUS = 0xf6,
        PLAY_PAUSE = 0xf7,

        SAVE_END = 0xFE,

        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
    }
    /// <summary>
    /// The step record fills bytes 16–19, and STEP_MOUSE shares 17 with STEP_COL.
    /// </summary>
    public enum SEQ_INDEX
    {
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
        STEP_MOUSE = 17,
        STEP_STATUS = 19
    }
    public struct KeyStruct
    {
        public byte mode;   //0-mod,1-prog,2-媒体键
        public byte locked; //0-unlock, 1-lock

        public MediaKeyStruct media;    //6, 7
        public ModeKeyStruct mod;   //8~16
        public ProgKeyStruct prog;  //8~16
    }
    public enum KEY_MODE
    {
        MOD = 0x00,
        PROG = 0x01,
        MEDIA = 0x02
    }
    public enum KEY_TYPE
    {
        KEY = 0x00,
        MOUSE = 0x01,
    }
    /// <summary>
    /// Several members share a value (9, 10, 11, 12, 13), so a switch over this enum can name only
    /// one member per value, and ToString may return either name.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_CMD_TYPE = 2,
        KEY_MEM = 3,
        KEY_ALL_STEP = 4,
        KEY_ROW = 6,
        KEY_COL = 7,
        /// <summary>
        /// KEY_MODE at 8 comes right after KEY_COL, and the overlapping mod, prog and media fields
        /// begin at 9.
        /// </summary>
        KEY_MODE = 8,
        KEY_TYPE = 9,
        DES_ROW = 10,
        DES_COL = 11,
        DES_MOUSE_BUTTON = 10,//L,R,M
        DES_MOUSE_X = 11,
        DES_MOUSE_Y = 13,
        DES_MOUSE_WHEEL = 15,
        MODE = 16,
        KEY_HOT_INTERVAL = 17,

        KEY_STEP = 9,
        KEY_IS_ROLL = 11,
        PROG_NULL = 12,
        KEY_ROLL_DELAY = 13,

        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11,
        MEIDA_NULL = 12,
    }
    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_LAYER = 2,
        KEY_LAYER1_ACTIVE = 3,
        LAYER_KEY_ROW = 4,
        LAYER_KEY_COL = 5
    }
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,

        SAVE = 0x11,

        CANCEL = 0x12,

        CLOSE = 0x1F,
    }
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 12
    }
    /// <summary>
    /// The hex literals give the same 1–5 as ME_MODE_CMD, so values cast between the two unchanged.
    /// </summary>
    public enum ME_MODE
    {
        SINGLE = 0x01,
        AREA = 0x02,
        LAZER = 0x03,
        RIPPLE = 0x04,
        CUSTOM = 0x05,
    }
    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,

        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,
    }
    public enum ME_CustomPageCMD
    {
        OPEN = 0x10,

        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        MOUSE_HOOK_PAUSE = 0x14,
        MOUSE_HOOK_RESUME = 0x15,
        APPLY_DELAY = 0X16,
        CANCEL_DELAY = 0X17,

        CLOSE = 0x1F,
    }
    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,

        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,
    }
    //全键
    public enum ME_MODE_CMD
    {//mix enter
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5
    }
    /// <summary>
    /// ME_ALL_STEP spans 3–4, and ROLL_DELAY spans 14–17 ahead of STEP at 18.
    /// </summary>
    public enum ME_INDEX
    {//mix enter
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
        STEP = 18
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
    public enum MT_CMD
    {//mix top
        SINGLE = 1,
        ROW = 2,
        WASD = 3,
        ARROW = 4,
        ALL_SET = 5,
        ALL_RESET = 6,
        ALL_DATA_START = 7,
        ALL_DATA_GET = 8
    }
    public enum MT_MODE_CMD
    {//mix top
        NORMALLY = 1,
        BREATH = 2,
        GRADIENT = 3,
    }
    public enum MT_INDEX
    {//mix top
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
        B = 10
    }
    [Serializable]
    public struct MT_Led
    {
        /// <summary>
        /// actived and mode match MT_INDEX ACTIVE 5 and MODE 6, and each MT_Light follows A, R, G,
        /// B at 7–10.
        /// </summary>
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }
    [Serializable]
    public struct MT_Light
    {
        public byte a;
        public byte r;
        public byte g;
        public byte b;
    }
    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,

        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,
    }
    public enum MediaModePageCmd
    {
        OPEN = 0x10,

        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,
    }
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
    }
    /// <summary>
    /// Unlike MC_INDEX, MODE sits at 2 with no gap, so every later field is one byte lower than in
    /// mix circle: SPEED1 3–4, SPEED2 5–6, IS_CUSTOM_RGB 7, and R, G, B at 8–10.
    /// </summary>
    public enum MA_INDEX
    {//mix attach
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
    /// <summary>
    /// RIPPLE 1 and LASER 2 are in the same order as MixAttachPageCmd's MA_RIPPLE 0x11 and MA_LASER
    /// 0x12. For this pair the page code equals the mode plus 0x10.
    /// </summary>
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER = 2,
    }
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,

        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }

    /* --------------Mix Buttom------------------ */
    public struct MixButtom
    {
        /// <summary>
        /// Its 13 effect members match the 13 MB_MODE_CMD values from EQ to ASSOCIATE. Breath,
        /// wave, ladder and rain use MB_Breath (a color and one speed). Gradient through wind use
        /// MB_Light's two speeds.
        /// </summary>
        public byte mode;
        public byte nullA;

        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient;
        public MB_Light stream;
        public MB_Light star;
        public MB_Light roll;
        public MB_Light ripple;
        public MB_Light wind;
        public MB_Breath wave;
        public MB_Breath ladder;
        public MB_Breath rain;

        public MB_Associate associate;
    }
    /// <summary>
    /// DIR at 3, with SPEED1 (4–5) and SPEED2 (6–7), lines up with MB_Light's dir and ushort
    /// speeds. From 8 the EQ names reuse the color positions: EQ_MODE shares 8 with IS_CUSTOM_RGB
    /// and EQ_SPEC_GAIN shares 11 with B. A switch can therefore name only one member of each pair.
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
        EQ_SPEC_GAIN = 11,
    }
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
        WAVE = 0x0A,
        LADDER = 0x0B,
        RAIN = 0x0C,
        ASSOCIATE = 0x0D,
        DARK = 254
    }
    public enum MixButtomPageCmd
    {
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

        SUB_CLOSE = 0xED,
        SUB_CLOSE_OVER = 0xEE,
        CLOSE = 0xEF,
    }

    /// <summary>
    /// SET_RECORD_DEVICE 0x01 and TEST_ADD 0xE0 lie outside the 0x10–0x1F range. EQ_EXT_RESET 0x1E
    /// has the value other pages give SUB_CLOSE_OVER.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0X01,

        EQ_EXT_RESET = 0x1E,
        
        CLOSE = 0x1F,
        TEST_ADD = 0xE0
    }
    /// <summary>
    /// The gains are sbyte, so each ranges from −128 to 127. The six spec_gain fields match the six
    /// bytes 11–16 that FAST_CONN_CMD_INDEX leaves for FC_EQ_SPEC_GAIN before FC_LIGHT_SYNC_ACTIVE
    /// at 17. The ushort speeds match FC_EQ_STREAM_SPEED 5–6 and FC_EQ_SPEC_SPEED 7–8.
    /// </summary>
    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;
        public UInt16 stream_speed;
        public UInt16 spec_speed;
        public byte spec_count;
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }
    public interface ISoundPlayer : INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }
    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    /// <summary>
    /// Like MB_Light it opens with dir and nullA. After them come a color and a single speed
    /// instead of two speeds.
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
    public struct MB_Light
    {
        public byte dir;
        public byte nullA;
        public ushort speed1;
        public ushort speed2;
    }
    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MB_StarPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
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

        CLOSE = 0x1F,
    }
    public enum MB_RollPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MB_WindPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MB_WavePageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MB_LadderPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MB_RainPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MB_AssociatePageCmd
    {
        OPEN = 0x10,

        ADD = 0x11,
        APPLAY = 0X12,
        DELETE = 0x14,
        CLEAR = 0x15,
        MOVE_UP = 0X16,
        MOVE_DOWN = 0X17,


        SELECTOR_OPEN = 0X1B,
        SELECTOR_RETURN = 0X1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// Only the first four bytes are named: IS_FORCE_SET at 2 and ASSOCIATE_MODE at 3.
    /// </summary>
    public enum ASSOCIATE_CMD_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        IS_FORCE_SET = 2,
        ASSOCIATE_MODE = 3,
    }
    public enum MB_AssociateAddPageCmd
    {
        OPEN = 0x10,

        SELECT_FILE = 0X12,
        CANCEL = 0X13,

        CLOSE = 0x1F,
    }

    /* --------------Mix circle------------------ */
    public struct MixCircle
    {
        /// <summary>
        /// Nine effect members for the nine MC_MODE_CMD values. Breath, blink and apm_reptile use
        /// MC_Breath, normally uses MC_Normally, and the gradient, stream and star variants use
        /// MC_Light's two speeds.
        /// </summary>
        public byte mode;
        public byte nullA;

        public MC_Breath breath;
       
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;
        public MC_Light apmStream;
        public MC_Normally normally;
        public MC_Breath blink;
        public MC_Breath apm_reptile;
    }
    public enum MC_INDEX
    {//mix circle
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 3,
        SPEED1 = 4,
        SPEED2 = 6,
        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11
    }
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
        APM_REPTILE = 9
    }
    public enum MixCirclePageCmd
    {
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

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// isCustomRGB, r, g and b follow MC_INDEX 8–11. speed1 is a ushort, two bytes like SPEED1 at
    /// 4–5.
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
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }

    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public enum MC_StarPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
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
        CLOSE = 0x1F,
    }
    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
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

    //sys esc m1 init
    public enum INIT_CMD
    {
        /// <summary>
        /// The CRC and G24 codes equal their MASTER_CMD counterparts, but the configuration codes
        /// do not. For example, DEV_INIT is 0x01 against MASTER_CMD.DEV 0x02, MB_INIT 0x06 against
        /// MB 0x05, and MC_INIT 0x09 against MC 0x0B. Convert between the two enums by name, not by
        /// casting.
        /// </summary>
        INIT_START = 0x00,
        INFO_INIT = 0xF0,

        //外接 键盘配置
        G24_INIT = 0x0f,
        KEY_M1_CRC_INIT = 0xC1,
        KEY_M2_CRC_INIT = 0xC2,
        CBK_M1_CRC_INIT = 0xC3,
        ME_CRC_INIT = 0xC5,


        //内核键盘配置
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
    }
    /// <summary>
    /// INIT_ALL_PACK_CNT (3–4) and INIT_CUR_PACK_CNT (5–6) are two-byte fields, INIT_LAST_PACK_SIZE
    /// is one byte at 7, and payload starts at INIT_DATA 8. These are the same positions SEQ_INDEX
    /// gives its pack count, pack number and last-pack byte. A count of 300, for example, needs
    /// both bytes because one byte stops at 255.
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
}
