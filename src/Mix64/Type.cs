/*
 * Declares the Mix64 value types: enums that give names to numeric command codes, page actions,
 * modes and index positions, and plain structs of byte, sbyte and ushort fields that hold lighting
 * and key settings. Nothing here has methods or state; other code picks members and fields by
 * name. Most page-action enums share OPEN = 16 and CLOSE = 31 and put the page's own actions in
 * between. Several index enums give two names the same value. The structs keep their field order
 * under C#'s default sequential layout.
 */
using System;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// OPEN is written in hex as 0x10, the same 16 that OPEN has in decimal in the other page
    /// enums.
    /// </summary>
    public enum MB_AssociateAddPageCmd
    {
        OPEN = 0x10,
        SELECT_FILE = 18,
        CANCEL = 19,
        CLOSE = 31
    }

    /// <summary>
    /// 19 is skipped between APPLAY and DELETE, and 24 to 26 between MOVE_DOWN and SELECTOR_OPEN,
    /// so Enum.IsDefined is false for those numbers.
    /// </summary>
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
    /// Under sequential layout the six bytes sit at offsets 0 to 5 and speed1 at 6, eight bytes in
    /// all. MixButtom reuses this struct for its wave, ladder and rain slots.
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

    /// <summary>
    /// Offsets are mode 0, buttomMode 1, stream_speed 2, spec_speed 4, spec_count 6, main_gain 7
    /// and spec_gain1 to spec_gain6 at 8 to 13, fourteen bytes in all. The gains are sbyte, so each
    /// holds -128 to 127.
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
    /// Members are declared out of numeric order, and Enum.GetValues returns them sorted by value:
    /// SET_RECORD_DEVICE = 1 comes first and TEST_ADD = 224 comes last.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 16,
        SET_RECORD_DEVICE = 1,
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
    /// EQ_MODE through EQ_SPEC_GAIN reuse 8 to 11, the same values as IS_CUSTOM_RGB, R, G and B.
    /// Each number from 8 to 11 therefore has two names, and Enum.ToString may return either one.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        DIR = 3,
        SPEED1 = 4,
        /// <summary>
        /// SPEED2 sits two above SPEED1, the width of a ushort speed field.
        /// </summary>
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

    /// <summary>
    /// dir is at offset 0, nullA at 1, speed1 at 2 and speed2 at 4, six bytes in all. MixButtom
    /// uses this struct for its gradient, stream, star, roll, ripple and wind slots.
    /// </summary>
    public struct MB_Light
    {
        public byte dir;
        public byte nullA;
        public ushort speed1;
        public ushort speed2;
    }

    /// <summary>
    /// Values 1 to 13 follow the order of the MixButtom slots from eq to associate. NONE = 0 is
    /// also the default of an unset field, and DARK = 254 lies outside that run.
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
        DARK = 254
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

    /// <summary>
    /// No member has the value 2, and MODE is 3 here but 2 in MB_INDEX. SPEED1 through B use the
    /// same numbers as in MB_INDEX.
    /// </summary>
    public enum MC_INDEX
    {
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

    /// <summary>
    /// Two ushort speeds at offsets 0 and 2; unlike MB_Light there is no dir byte.
    /// </summary>
    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    /// <summary>
    /// The numbering differs from MB_MODE_CMD: NORMALLY is 7 here and 2 there, and BREATH is 3 in
    /// both, so the values of the two enums are not interchangeable.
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
        APM_REPTILE = 9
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
        OPEN = 16,
        CLOSE = 31
    }

    public enum MC_StarPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum MC_StreamPageCmd
    {
        OPEN = 16,
        CLOSE = 31
    }

    public enum ME_CustomPageCMD
    {
        OPEN = 16,
        SAVE = 17,
        RECORD = 18,
        COMPLETE = 19,
        MOUSE_HOOK_PAUSE = 20,
        MOUSE_HOOK_RESUME = 21,
        APPLY_DELAY = 22,
        CANCEL_DELAY = 23,
        CLOSE = 31
    }

    /// <summary>
    /// Members are spaced one apart except for the gap of two from ME_ALL_STEP to KEY_COL and the
    /// gap of four from ROLL_DELAY to STEP.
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
        STEP = 18
    }

    /// <summary>
    /// The first eight fields run locked, mode, nullA, nullB, isCustomRGB, r, g, b, and custom
    /// follows them.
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
    /// Members after SINGLE take the implicit values AREA 2, LAZER 3, RIPPLE 4 and CUSTOM 5, the
    /// same as in ME_MODE_CMD. The two are still separate types, so comparing them needs a cast.
    /// </summary>
    public enum ME_MODE
    {
        SINGLE = 1,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM
    }

    public enum ME_MODE_CMD
    {
        SINGLE = 1,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM
    }

    /// <summary>
    /// SAVE and CANCEL take 17 and 18 implicitly from OPEN = 16, and CLOSE is set at 31.
    /// </summary>
    public enum ME_NormalPageCMD
    {
        OPEN = 16,
        SAVE,
        CANCEL,
        CLOSE = 31
    }

    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 12
    }

    public enum ME_SinglePageCMD
    {
        OPEN = 16,
        SAVE,
        CANCEL,
        CLOSE = 31
    }

    /// <summary>
    /// The implicit numbering runs from SINGLE 1 to ALL_DATA_GET 8.
    /// </summary>
    public enum MT_CMD
    {
        SINGLE = 1,
        ROW,
        WASD,
        ARROW,
        ALL_SET,
        ALL_RESET,
        ALL_DATA_START,
        ALL_DATA_GET
    }

    /// <summary>
    /// A, R, G and B at 7 to 10 follow the a, r, g, b field order of MT_Light.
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
        B = 10
    }

    /// <summary>
    /// [Serializable] here and on MT_Light lets serializers that honour the attribute write a whole
    /// MT_Led, including both nested colours.
    /// </summary>
    [Serializable]
    public struct MT_Led
    {
        /// <summary>
        /// 是否激活对应位置灯光位置
        /// </summary>
        public byte actived;

        /// <summary>
        /// 对应不同灯效类型，取值MT_MODE_CMD
        /// </summary>
        public byte mode;

        public MT_Light normally;

        public MT_Light breath;
    }

    [Serializable]
    public struct MT_Light
    {
        /// <summary>
        /// 灯光alpha值  
        /// </summary>
        public byte a;

        /// <summary>
        /// 灯光r值
        /// </summary>
        public byte r;

        /// <summary>
        /// 灯光g值
        /// </summary>
        public byte g;

        /// <summary>
        /// 灯光b值
        /// </summary>
        public byte b;
    }

    /// <summary>
    /// The values are NORMALLY 1, BREATH 2 and GRADIENT 3. MT_Led holds colour slots only for the
    /// first two.
    /// </summary>
    public enum MT_MODE_CMD
    {
        NORMALLY = 1,
        BREATH,
        GRADIENT
    }

    public enum MT_NormallyPageCMD
    {
        OPEN = 16,
        SAVE,
        CANCEL,
        CLOSE = 31
    }

    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
    }

    public enum MediaModePageCmd
    {
        OPEN = 16,
        SAVE,
        CANCEL,
        CLOSE = 31
    }

    /// <summary>
    /// MA_RIPPLE and MA_LASER take 17 and 18 implicitly.
    /// </summary>
    public enum MixAttachPageCmd
    {
        OPEN = 16,
        MA_RIPPLE,
        MA_LASER,
        SUB_CLOSE = 29,
        SUB_CLOSE_OVER = 30,
        CLOSE = 31
    }

    /// <summary>
    /// There is one slot for each MB_MODE_CMD mode from eq to associate, in that enum's order. mode
    /// is a byte, so storing an MB_MODE_CMD value in it needs an explicit cast.
    /// </summary>
    public struct MixButtom
    {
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
    /// MB_ASSOCIATE takes 29, the value the other page enums give SUB_CLOSE, so SUB_CLOSE,
    /// SUB_CLOSE_OVER and CLOSE sit at 237 to 239. Page values are not mode plus 16: MB_BREATH is
    /// 18, while MB_MODE_CMD.BREATH is 3.
    /// </summary>
    public enum MixButtomPageCmd
    {
        OPEN = 16,
        MB_EQ = 17,
        MB_BREATH = 18,
        MB_STREAM = 19,
        MB_STAR = 20,
        MB_NORMALLY = 21,
        MB_GRADIENT = 22,
        MB_ROLL = 23,
        MB_RIPPLE = 24,
        MB_WIND = 25,
        MB_WAVE = 26,
        MB_LADDER = 27,
        MB_RAIN = 28,
        MB_ASSOCIATE = 29,
        SUB_CLOSE = 237,
        SUB_CLOSE_OVER = 238,
        CLOSE = 239
    }

    /// <summary>
    /// blink and apm_reptile reuse MC_Breath, and apmGradient and apmStream reuse MC_Light. mode is
    /// a byte, so MC_MODE_CMD values need a cast to be stored.
    /// </summary>
    public struct MixCircle
    {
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

    public enum MixCirclePageCmd
    {
        OPEN = 16,
        MC_APM_STREAM = 17,
        MC_STREAM = 18,
        MC_APM_GRADIENT = 19,
        MC_BREATH = 20,
        MC_GRADIENT = 21,
        MC_STAR = 22,
        MC_NORMALLY = 23,
        MC_BLINK = 24,
        MC_APM_REPTILE = 25,
        SUB_CLOSE = 29,
        SUB_CLOSE_OVER = 30,
        CLOSE = 31
    }

    public enum MixEnterPageCmd
    {
        OPEN = 16,
        SINGLE = 17,
        AREA = 18,
        LAZER = 19,
        RIPPLE = 20,
        PROG = 21,
        IMPORT = 24,
        EXPORT = 25,
        RESET = 26,
        LOCK = 27,
        SELECTOR_RETURN = 28,
        SUB_CLOSE = 29,
        SUB_CLOSE_OVER = 30,
        CLOSE = 31
    }

    /// <summary>
    /// led is a reference to a two-dimensional array. default(MixTop) holds null there, and copying
    /// the struct copies only the reference, so both copies share one grid.
    /// </summary>
    public struct MixTop
    {
        public MT_Led[,] led;
    }

    public enum MixTopPageCmd
    {
        OPEN = 16,
        NORMALLY = 17,
        BREATH = 18,
        GRADIENT = 19,
        IMPORT = 24,
        EXPORT = 25,
        RESET = 27,
        SELECTOR_RETURN = 28,
        SUB_CLOSE = 29,
        SUB_CLOSE_OVER = 30,
        CLOSE = 31
    }

    public enum ModModePageCmd
    {
        OPEN = 16,
        SAVE,
        CANCEL,
        CLOSE = 31
    }

    /// <summary>
    /// Sequential offsets are type 0, keyRow 1, keyCol 2, mouseButton 3, mouseX 4, mouseY 6,
    /// mouseWheel 8, mode 9 and interval 10, twelve bytes in all.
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
    }

    /// <summary>
    /// NULL = 0 is the value of an unset field. SETTING, FACTORY_RESET, IAP_MODE, LANGUAGE, ABOUT
    /// and TEST lie outside the 16 to 31 range that the page members use.
    /// </summary>
    public enum NaviPageCMD
    {
        NULL = 0,
        OPEN = 16,
        KEY_PROG = 17,
        MIX_BUTTOM = 18,
        MIX_ATTACH = 19,
        MIX_TOP = 20,
        MIX_ENTER = 21,
        MIX_CIRCLE = 22,
        COMBO_KEY_PROG = 23,
        SUB_CLOSE = 29,
        SUB_CLOSE_OVER = 30,
        CLOSE = 31,
        SETTING = 170,
        FACTORY_RESET = 204,
        IAP_MODE = 221,
        LANGUAGE = 253,
        ABOUT = 254,
        TEST = 255
    }

    /// <summary>
    /// The implicit values run from 1 to 7, with CHANGE_OVER at 7.
    /// </summary>
    public enum PROG_CMD
    {
        PROG_SINGE_SET = 1,
        PROG_SINGE_RESET,
        PROG_ALL_SET,
        PROG_ALL_RESET,
        PROG_ALL_DATA_START,
        PROG_ALL_DATA_GET,
        CHANGE_OVER
    }

    public enum ProgModePageCmd
    {
        OPEN = 16,
        SAVE,
        RECORD,
        COMPLETE,
        APPLY_DELAY = 22,
        CANCEL_DELAY,
        CLOSE = 31
    }

    /// <summary>
    /// STEP_COL and STEP_MOUSE share 17, so Enum.ToString on 17 may give either name. ALL_PACK_CNT,
    /// CUR_PACK_NUM and LAST_PACK_STEP are spaced two apart, and STEP_INTERVAL sits four below
    /// STEP_TYPE.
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

    public enum SettingPageCmd
    {
        OPEN = 16,
        CLOSE = 31,
        DC = 33,
        DC_PLUS = 34,
        PWM = 35
    }

    /// <summary>
    /// USB_MODE = 15 is declared first, but the BLE modes hold 0 and 1, so default(conn_mode_t) is
    /// BLE_MODE1, not USB_MODE.
    /// </summary>
    public enum conn_mode_t
    {
        USB_MODE = 15,
        BLE_MODE1 = 0,
        BLE_MODE2 = 1
    }


    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;
    }

    /// <summary>
    /// 功耗模式
    /// </summary>
    public enum power_mode_t
    {
        /// <summary>
        /// POWER_MODE_BIT has the same value as LOW_POWER_MODE. Masking with it leaves 0x00 or
        /// 0x10, which are the HIGH and LOW values; for example, 0x13 &amp; 0x10 = 0x10.
        /// </summary>
        POWER_INVALID = 0xf0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10
    }
}
