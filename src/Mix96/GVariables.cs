/*
 * Declares the byte offsets, command codes, mode numbers and fixed-layout structs used to build
 * and read packets for the keyboard's lighting zones, key programming and navigation pages. Each
 * *_INDEX enum gives byte positions inside one packet, and a gap between two members marks a
 * multi-byte field. The *_CMD enums hold the values written at those positions, and the structs
 * keep the matching settings in memory. The *PageCmd enums mostly follow one pattern: OPEN at
 * 0x10, page actions above it, and closing codes up to 0x1F. Callers use the raw numbers, so
 * renumbering a member changes every packet built with it.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.Mix96
{
    /// <summary>
    /// Byte 2 has no name, so MODE sits at 3. SPEED1 covers 4–5 and SPEED2 6–7, the two-byte widths
    /// of MC_Light's ushort speeds. IS_CUSTOM_RGB follows at 8, with R, G and B at 9–11 in
    /// MC_Normally's field order.
    /// </summary>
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
    /// <summary>
    /// Mode numbers 1–9 are not in the order of MixCirclePageCmd. APM_STREAM is 2 here, but
    /// MC_APM_STREAM is 0x11 there, ahead of MC_APM_GRADIENT at 0x13. So neither enum can be
    /// derived from the other by adding a fixed offset.
    /// </summary>
    public enum MC_MODE_CMD
    {//mix circle
        APM_GRADIENT = 1,
        APM_STREAM = 2,
        BREATH = 3,
        GRADIENT = 4,
        STREAM = 5,
        STAR = 6,
        NORMALLY = 7,
        BLINK = 8,
        APM_REPTILE = 9,
    }
    /// <summary>
    /// ME_ALL_STEP spans 3–4. Column comes before row here (5, 6), which is the reverse of
    /// KEY_PROG_INDEX (row 6, column 7). ROLL_DELAY occupies 14–17, so STEP begins at 18.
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
    /// <summary>
    /// ME_MODE and ME_MODE_CMD hold the same values, 1 for SINGLE through 5 for CUSTOM, so a cast
    /// between them keeps the meaning.
    /// </summary>
    public enum ME_MODE
    {//mix enter
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5,
    }
    public enum ME_MODE_CMD
    {//mix enter
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5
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
    /// <summary>
    /// ACTIVE and MODE at 5 and 6 line up with MT_Led's actived and mode. A, R, G and B at 7–10
    /// follow MT_Light's field order.
    /// </summary>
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
    public enum MT_MODE_CMD
    {//mix top
        NORMALLY = 1,
        BREATH = 2,
        GRADIENT = 3,
    }
    /// <summary>
    /// FACTORY_RESET 0xCC and IAP_MODE 0xDD have the same numbers as the MASTER_CMD members of
    /// those names in the MixSe64 namespace.
    /// </summary>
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
        TEST= 0xFF,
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
    public enum ModModePageCmd
    {
        OPEN = 0x10,

        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,
    }
    //media,mod,prog
    public enum KEY_MODE
    {
        /// <summary>
        /// 0, 1 and 2 match the numbering in KeyStruct.mode's comment.
        /// </summary>
        MOD = 0x00,
        PROG = 0x01,
        MEDIA = 0x02
    }
    public enum KEY_TYPE
    {
        KEY = 0x00,
        MOUSE = 0x01,
    }
    //media,mod,prog,全键
    public enum KEY_PROG_INDEX
    {
        /// <summary>
        /// KEY_ALL_STEP spans 4–5. From offset 9, three layouts overlap: the mod fields (KEY_TYPE
        /// to KEY_HOT_INTERVAL), the prog fields (KEY_STEP to KEY_ROLL_DELAY) and the MEIDA_
        /// fields. Inside the mod layout, DES_ROW and DES_COL share 10–11 with DES_MOUSE_BUTTON and
        /// DES_MOUSE_X. A switch cannot list two names with the same value, and ToString may return
        /// either name.
        /// </summary>
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_CMD_TYPE = 2,
        KEY_MEM = 3,
        KEY_ALL_STEP = 4,
        KEY_ROW = 6,
        KEY_COL = 7,
        KEY_MODE = 8,
        KEY_TYPE = 9,
        DES_ROW = 10,
        DES_COL = 11,
        DES_MOUSE_BUTTON = 10,//L,R,M
        /// <summary>
        /// DES_MOUSE_X spans 11–12 and DES_MOUSE_Y 13–14, two bytes each like ModeKeyStruct's
        /// ushort mouseX and mouseY. DES_MOUSE_WHEEL then takes byte 15.
        /// </summary>
        DES_MOUSE_X = 11,
        DES_MOUSE_Y = 13,
        DES_MOUSE_WHEEL=15,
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
    //全键
    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_LAYER = 2,
        KEY_LAYER1_ACTIVE =3,
        LAYER_KEY_ROW = 4,
        LAYER_KEY_COL = 5
    }
    //media,mod,prog
    public enum SEQ_INDEX
    {
        /// <summary>
        /// ALL_PACK_CNT (3–4) and CUR_PACK_NUM (5–6) are two-byte fields, and LAST_PACK_STEP is one
        /// byte at 7. ALL_STEP spans 10–11 and STEP_INTERVAL 12–15, so one step record fills 16–19.
        /// STEP_MOUSE shares 17 with STEP_COL, so that byte carries either a key column or a mouse
        /// value.
        /// </summary>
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
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,

        SAVE = 0x11,

        CANCEL = 0x12,

        CLOSE = 0x1F,
    }
    /*------------------ap_screen------------------*/
    //全键
    public struct KeyStruct
    {
        /// <summary>
        /// media, mod and prog are separate members, not shared storage, so all three keep their
        /// values whatever mode says.
        /// </summary>
        public byte mode;   //0-mod,1-prog,2-media
        public byte locked; //0-unlock, 1-lock

        public MediaKeyStruct media;    //6, 7
        public ModeKeyStruct mod;   //8~16
        public ProgKeyStruct prog;  //8~16
    }
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 12
    }
    //media,mod,prog
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
    }
    //全键
    public struct ME_KeyStruct
    {
        /// <summary>
        /// nullA and nullB fill the two bytes after mode. This places isCustomRGB fifth and r, g, b
        /// sixth to eighth.
        /// </summary>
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
    //mix_circle,mix_enter
    public enum power_mode_t
    {
        /// <summary>
        /// LOW_POWER_MODE and POWER_MODE_BIT are both 0x10 and HIGH_POWER_MODE is 0x00. ANDing a
        /// byte with POWER_MODE_BIT therefore yields one of the two mode values.
        /// </summary>
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10,
    }

    public enum conn_mode_t
    {
        /// <summary>
        /// BLE_MODE1 is 0, which is also the value of a conn_mode_t field never assigned.
        /// </summary>
        USB_MODE = 0x0F,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01,
    }
    public enum MB_MODE_CMD
    {
        /// <summary>
        /// NONE is 0, the value of an unassigned field. DARK is 254, far from the 1–13 run.
        /// </summary>
        NONE= 0,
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
        DARK = 254,
    }
    public enum MC_Cmd
    {
        OP = 0x01,
        NULL_1 = 0x02,
        NULL_2 = 0x03,
        ED = 0x04
    }
    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0,
        MT_INIT_CMD = 1,
        ME_INIT_CMD = 2,
        MEC_SEQ_INIT_CMD = 3,
        EQ_INIT_CMD = 4
    }
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;
    }

    /// <summary>
    /// Because it extends INotifyPropertyChanged, an implementer can raise PropertyChanged for
    /// IsPlaying so bound views refresh.
    /// </summary>
    public interface ISoundPlayer : INotifyPropertyChanged
    {
        bool IsPlaying { get; }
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
    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,

        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,
    }
    [Serializable]
    public struct MT_Led
    {
        /// <summary>
        /// normally and breath are separate MT_Light copies, so each mode keeps its own color.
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
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,

        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// Holds one member for each MB_MODE_CMD effect except NONE and DARK.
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

        /// <summary>
        /// The closing codes here are 0xED–0xEF rather than 0x1D–0x1F, because 0x1D is already
        /// MB_ASSOCIATE. A comparison with another page's CLOSE value will not match this page.
        /// </summary>
        SUB_CLOSE = 0xED,
        SUB_CLOSE_OVER = 0xEE,
        CLOSE = 0xEF,
    }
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
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,

        SINGLE = 0x11,
        AREA = 0x12,
        LAZER = 0x13,
        RIPPLE = 0x14,
        PROG = 0x15,

        /// <summary>
        /// MixTopPageCmd also uses 0x18 and 0x19 for IMPORT and EXPORT, but its RESET is 0x1B where
        /// this one is 0x1A.
        /// </summary>
        IMPORT = 0x18,
        EXPORT = 0x19,
        RESET = 0x1A,
        LOCK = 0x1B,

        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    public struct MixTop
    {
        /// <summary>
        /// A two-dimensional array is a reference, so led is null in default(MixTop). It must be
        /// allocated before any LED is indexed.
        /// </summary>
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
        RESET = 0x1B,

        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    //media,mod,prog
    public struct ModeKeyStruct
    {
        /// <summary>
        /// Holds the key target (keyRow, keyCol) and the mouse target (mouseButton, mouseX, mouseY,
        /// mouseWheel) together. KEY_PROG_INDEX puts DES_ROW and DES_MOUSE_BUTTON on the same byte
        /// 10, so a packet has room for only one set.
        /// </summary>
        public byte type;
        public byte keyRow;
        public byte keyCol;
        public byte mouseButton;//L,R,M
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;
    }
    public enum SettingPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
        /// <summary>
        /// DC, DC_PLUS and PWM at 0x21–0x23 lie above CLOSE, outside the 0x10–0x1F range the other
        /// pages use.
        /// </summary>
        DC = 0x21,
        DC_PLUS = 0x22,
        PWM = 0x23,
    }
}
