/*
 * Declares the GD64S protocol constants: codes for packet heads, master commands and
 * initialisation steps; index enums that give each field's byte position in a packet; command
 * codes for each settings page; and structs that hold device, key and lighting settings. Most
 * index enums begin with PACK_HEAD at 0 and MASTER at 1, so field data starts at byte 2. Several
 * struct layouts line up with an index enum at a fixed shift, as traced below. Where two names in
 * one enum share a number, they address the same byte, and Enum.ToString may return either name.
 */
using System.Runtime.Serialization.Formatters;
using System.Windows;
using System.Windows.Interop;

namespace RenraDex.Keyboard.GD64S
{
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 0x02,
    }
    /// <summary>
    /// The CRC value starts at byte 3, after a one-byte layer field at byte 2.
    /// </summary>
    public enum CRC_INDEX
    {
        CRC_LAYER = 0x02,
        CRC_VALUE = 0x03
    }
    /// <summary>
    /// DEV_MODE through MT_GRADIENT_SPEED are the DevCfg field offsets plus 2. For example, devMode
    /// at 0 lands on byte 2, meArgbSpeed at 8 on 0x0A, and mtGradientSpeed at 13 on 0x0F. The two
    /// speeds at 0x0A and 0x0C are two bytes wide, like the ushort fields they match.
    /// </summary>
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
        ME_ARGB_SPEED = 0x0A,
        ME_SPREAD_SPEED = 0x0C,
        MT_BREATH_SPEED = 0x0E,
        MT_GRADIENT_SPEED = 0x0F,
        FN_MB_MODE = 0x11,
        FN_MC_MODE = 0x13,
    }
    /// <summary>
    /// The field widths sum to 16 bytes, and the two ushort speeds fill offsets 8 to 11.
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
    /// The gaps give the widths: the speeds at 5 and 7 take two bytes each, and bytes 11 to 16,
    /// before FC_LIGHT_SYNC_ACTIVE at 17, hold six values, the same count as MB_Eq's signed spec
    /// gains.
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
        FC_ROM_VERSION = 18,
    }
    /// <summary>
    /// 0x0008 equals the size of the two uint fields that come before key in FullKeyProgStruct.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x0008
    }
    /// <summary>
    /// RESET, LOCK and SELECTOR_RETURN use 0x15 to 0x17 here, whereas MixEnterPageCmd uses 0x1A to
    /// 0x1C for the same names.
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
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }
    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    }
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08,
    }
    /// <summary>
    /// All values are distinct, and ME_SEQ_INIT 0x0A is listed before MC_INIT 0x09. The three CRC
    /// codes 0xC1, 0xC2 and 0xC5 equal the matching MASTER_CMD codes, while the other init steps
    /// have their own numbering.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xC1,
        KEY_M2_CRC_INIT = 0xC2,
        ME_CRC_INIT = 0xC5,
        INIT_START = 0x00,
        DEV_INFO = 0xF0,
        DEV_INIT = 0x01,
        LAYER_KEY_INIT = 0x0C,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT = 0x03,
        KEY_M2_INIT = 0x04,
        KEY_M2_SEQ_INIT = 0x05,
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
    /// The gaps give the header widths: the total packet count at bytes 3 to 4, the current packet
    /// at 5 to 6, the last packet size at 7, and the data from byte 8.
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
    /// IsPlaying is read-only. Through the inherited PropertyChanged event, an implementer can
    /// notify listeners such as WPF bindings when it changes.
    /// </summary>
    public interface ISoundPlayer : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }
    /// <summary>
    /// Row comes before column, at bytes 4 and 5, the same order as the row and col fields of
    /// layer_key_t.
    /// </summary>
    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,
        KEY_LAYER = 0x02,
        KEY_LAYER1_ACTIVE = 0x03,
        LAYER_KEY_ROW = 0x04,
        LAYER_KEY_COL = 0x05,
    }
    /// <summary>
    /// From 0x06 up, the same bytes hold one of three layouts, so several names share a value. For
    /// mod keys, each ModeKeyStruct field sits at its struct offset plus 6: type 0 goes to 0x06,
    /// mouseX 4 to 0x0A, interval 10 to 0x10. For program keys, step, isRoll, nullA and rollDelay
    /// land on 0x06, 0x08, 0x09 and 0x0A. For media keys, the four MediaKeyStruct bytes land on
    /// 0x06 to 0x09.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,
        KEY_CMD_TYPE = 0x02,
        /// <summary>
        /// 0x12 sits just past the two-byte interval at 0x10, even though it is listed among the
        /// low offsets.
        /// </summary>
        KEY_ALL_STEP = 0x12,
        KEY_ROW = 0x03,
        KEY_COL = 0x04,
        KEY_MODE = 0x05,
        KEY_TYPE = 0x06,
        DES_ROW = 0x07,
        DES_COL = 0x08,
        DES_MOUSE_BUTTON = 0x09,
        DES_MOUSE_X = 0x0A,
        DES_MOUSE_Y = 0x0C,
        DES_MOUSE_WHEEL = 0x0E,
        MODE = 0x0F,
        KEY_HOT_INTERVAL = 0x10,
        KEY_STEP = 0x06,
        KEY_IS_ROLL = 0x08,
        PROG_NULL = 0x09,
        KEY_ROLL_DELAY = 0x0A,
        MEIDA_BYTE = 0x06,
        MEIDA_DATA = 0x07,
        MEIDA_UP_CLEAR = 0x08,
        MEIDA_NULL = 0x09,
    }
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F
    }
    /// <summary>
    /// Each key carries the mod, prog and media layouts together, so all three are stored in full
    /// whatever mode holds.
    /// </summary>
    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
        public MediaKeyStruct media;
    }
    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0x00,
        MT_INIT_CMD = 0x01,
        ME_INIT_CMD = 0x02,
        MEC_SEQ_INIT_CMD = 0x03,
        EQ_INIT_CMD = 0x04,
    }
    /// <summary>
    /// All 29 values are distinct, so a command byte maps back to exactly one name. The *_OP and
    /// *_ED pairs are consecutive: 0xE1/0xE2, 0xF1/0xF2 and 0xF3/0xF4.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xC1,
        KEY_M2_CRC = 0xC2,
        ME_CRC = 0xC5,
        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,
        DEV = 0x02,
        KEY_LAYER = 0x0C,
        KEY = 0x03,
        KEY_SEQ = 0x04,
        MB = 0x05,
        MB_EQ = 0x06,
        MA = 0x07,
        MT = 0x08,
        ME = 0x09,
        ME_SEQ = 0x0A,
        MC = 0x0B,
        BAT = 0xB1,
        HOOK_OP = 0xE1,
        HOOK_ED = 0xE2,
        DRIVER_OP = 0xF1,
        DRIVER_ED = 0xF2,
        FN_OP = 0xF3,
        FN_ED = 0xF4,
        PLAY_NEXT = 0xF5,
        PLAY_PREVIOUS = 0xF6,
        PLAY_PAUSE = 0xF7,
        SAVE_END = 0xFE,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
    }
    /// <summary>
    /// The two speeds at 3 and 5 take two bytes each, followed by the custom-colour flag at 7 and
    /// RGB at 8 to 0x0A.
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
    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    /// <summary>
    /// Adding 0x10 gives the matching MixAttachPageCmd code: RIPPLE 0x01 becomes MA_RIPPLE 0x11,
    /// and LASER 0x02 becomes MA_LASER 0x12.
    /// </summary>
    public enum MA_MODE_CMD
    {
        RIPPLE = 0x01,
        LASER = 0x02,
    }
    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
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
        CLOSE = 0x1F
    }
    /// <summary>
    /// The field widths sum to 14 bytes. The gains are sbyte, so each ranges from -128 to 127 and
    /// can hold negative values.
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
    /// SET_RECORD_DEVICE (0x01) and TEST_ADD (0xE0) fall outside the 0x10 to 0x1F band that the
    /// other page codes use.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x01,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,
        TEST_ADD = 0xe0,
    }
    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    /// <summary>
    /// The EQ names share the colour bytes: EQ_MODE shares 0x07 with IS_CUSTOM_RGB, EQ_BUTTOM_MODE
    /// 0x08 with R, EQ_MAIN_GAIN 0x09 with G, and EQ_SPEC_GAIN 0x0a with B. Those positions
    /// therefore carry either the colour set or the EQ set.
    /// </summary>
    public enum MB_INDEX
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
        EQ_MODE = 0x07,
        EQ_BUTTOM_MODE = 0x08,
        EQ_MAIN_GAIN = 0x09,
        EQ_SPEC_GAIN = 0x0a,
    }
    public struct MB_Light
    {
        public ushort speed1;
        public ushort speed2;
    }
    /// <summary>
    /// Adding 0x10 does not give the page code here. EQ 0x01 matches MB_EQ 0x11, but BREATH 0x03
    /// pairs with MB_BREATH 0x12, and NORMALLY 0x02 with MB_NORMALLY 0x15.
    /// </summary>
    public enum MB_MODE_CMD
    {
        EQ = 0x01,
        NORMALLY = 0x02,
        BREATH = 0x03,
        GRADIENT = 0x04,
        STREAM = 0x05,
        STAR = 0x06,
        ROLL = 0x07,
        RIPPLE = 0x08,
        WIND = 0x09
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
        CLOSE = 0x1F
    }
    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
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
        CLOSE = 0x1F
    }
    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    /// <summary>
    /// This starts one byte later than MB_INDEX: byte 2 has no name, MODE is at 3, the speeds at 4
    /// and 6, the colour flag at 8, and RGB at 9 to 0x0B.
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
        G = 0x0A,
        B = 0x0B,
    }
    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
    }
    /// <summary>
    /// Page codes do not follow by adding 0x10 either: APM_GRADIENT 0x01 pairs with MC_APM_GRADIENT
    /// 0x13, and APM_STREAM 0x02 with MC_APM_STREAM 0x11.
    /// </summary>
    public enum MC_MODE_CMD
    {
        APM_GRADIENT = 0x01,
        APM_STREAM = 0x02,
        BREATH = 0x03,
        GRADIENT = 0x04,
        STREAM = 0x05,
        STAR = 0x06,
        NORMALLY = 0x07,
        BLINK = 0x08,
        APM_REPTILE = 0x09,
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
        CLOSE = 0x1F
    }
    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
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
        CLOSE = 0x1F
    }
    /// <summary>
    /// The field widths sum to 24 bytes. rollDelay is a four-byte uint here, whereas ProgKeyStruct
    /// uses a two-byte ushort.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
        uint reserved1;
        uint reserved2;
        uint reserved3;
        uint reserved4;
    }
    /// <summary>
    /// ME_ALL_STEP at 3 is two bytes wide, like MixEnterStruct.allStep, and KEY_COL comes before
    /// KEY_ROW. The four-byte gap from ROLL_DELAY 0x0E to STEP 0x12 matches the uint rollDelay in
    /// ME_CustomStruct.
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
    /// <summary>
    /// Eight single-byte fields plus the 24-byte custom block give 32 bytes per key.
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
    /// SINGLE to RIPPLE plus 0x10 give the MixEnterPageCmd codes 0x11 to 0x14, and CUSTOM 5 lines
    /// up in value with PROG 0x15.
    /// </summary>
    public enum ME_MODE_CMD
    {
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5,
    }
    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F
    }
    /// <summary>
    /// 0x000C equals the 12 bytes of scalar fields that come before key in MixEnterStruct.
    /// </summary>
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x000C,
    }
    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F
    }
    /// <summary>
    /// Column at 2 comes before row at 3, and a packet holds one mode byte and one RGB triple, at 7
    /// to 9.
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,
        COL = 0x02,
        ROW = 0x03,
        REGION = 0x04,
        ACTIVE = 0x05,
        MODE = 0X06,
        R = 0x07,
        G = 0x08,
        B = 0x09,
    }
    /// <summary>
    /// Two one-byte flags plus two three-byte colours make 8 bytes, and normally and breath each
    /// keep their own colour.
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
    /// <summary>
    /// Each value plus 0x10 gives the MixTopPageCmd code for the same mode, for example BREATH 0x02
    /// and 0x12.
    /// </summary>
    public enum MT_MODE_CMD
    {
        NORMALLY = 0x01,
        BREATH = 0x02,
        GRADIENT = 0x03,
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
        public byte is_up_clear;
        byte reserved;
    }
    public enum MediaModePageCmd
    {
        OPEN = 16,
        SAVE = 17,
        CANCEL = 18,
        CLOSE = 31
    }
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }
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
    }
    /// <summary>
    /// DC, DC_PLUS and PWM, at 0x21 to 0x23, lie above CLOSE and outside the usual 0x10 to 0x1F
    /// page band.
    /// </summary>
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
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
        DC = 0x21,
        DC_PLUS = 0x22,
        PWM = 0x23
    }
    /// <summary>
    /// blink and apm_reptile reuse the MC_Breath shape (custom flag, RGB and one speed), while the
    /// MC_Light modes hold only two speeds.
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
        CLOSE = 0x1F
    }
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE = 0x11,
        AREA = 0x12,
        LAZER = 0x13,
        RIPPLE = 0x14,
        PROG = 0x15,
        RESET = 0x1A,
        LOCK = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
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
        byte reserved;
        public ME_KeyStruct[,] key;
    }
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
        RESET = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }
    public enum ModModePageCmd
    {
        OPEN = 16,
        SAVE = 17,
        CANCEL = 18,
        CLOSE = 31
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
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        LANGUAGE = 0xFD,
        ABOUT = 0xFE,
        TEST = 0xFF
    }
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte nullA;
        public ushort rollDelay;
        public byte nullB;
        public byte nullC;
        uint reserved1;
        uint reserved2;
        uint reserved3;
        uint reserved4;
        uint reserved5;
        uint reserved6;
    }
    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F
    }
    /// <summary>
    /// The gaps give the header widths: the packet counts at 3 and 5 are two bytes each, the
    /// all-step count at 0x0A is two bytes, and the step interval at 0x0C spans four bytes up to
    /// 0x10. STEP_MOUSE shares 0x11 with STEP_COL.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,
        MODE = 0x02,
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
        STEP_STATUS = 0x13
    }
    public enum conn_mode_t
    {
        USB_MODE = 0x0F,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01
    }
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }
    /// <summary>
    /// LOW_POWER_MODE and POWER_MODE_BIT are both 0x10, and POWER_INVALID (0xF0) also has that bit
    /// set, so a mask test with 0x10 cannot tell invalid from low power.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10
    }
}
