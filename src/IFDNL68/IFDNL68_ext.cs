/*
 * Declares the byte-level vocabulary of the RenraDex.Keyboard.IFDNL68 namespace: enums of command
 * codes, enums of byte offsets into packets, and structs whose field order and widths line up with
 * those offsets. Most offset enums start with PACK_HEAD at 0 and MASTER at 1, and every payload
 * offset is 2 or higher. Several offset enums give one position two or three names, so a packet's
 * layout depends on which group applies. Every page command enum has OPEN 0x10 and CLOSE 0x1F.
 * ISoundPlayer is the only member that is not a struct or enum.
 */
using System.ComponentModel;
using System.Windows;

namespace RenraDex.Keyboard.IFDNL68
{
    #region - About -

    public enum AboutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    #endregion

    #region - Init -

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2,
    }

    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3,
    }

    /// <summary>
    /// Each offset up to MT_GRADIENT_SPEED is 2 more than the matching DevCfg field's byte
    /// position. For example, bright is the third byte of DevCfg (position 2) and BRIGHT is 4. The
    /// two speeds span two bytes each, like the ushort fields. Under the same shift, syncActiveMode
    /// and nullA would land at 16 and 17, and FN_MB_MODE also names 17.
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
        FN_MB_MODE = 17,
        FN_MC_MODE = 19,
    }

    /// <summary>
    /// The field widths add up to 16 bytes: twelve single bytes and two ushort speeds.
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
    /// The speeds take bytes 5–6 and 7–8. The gap from FC_EQ_SPEC_GAIN at 11 to
    /// FC_LIGHT_SYNC_ACTIVE at 17 leaves six bytes, the same count as the spec_gain fields in
    /// MB_Eq.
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
    /// 0x08 equals the size of FullKeyProgStruct's two uint fields, crcValue and allStep, which
    /// come before its key array.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x08,
    }

    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,
        MOD = 0x11,
        PROG = 0x12,
        MEDIA = 0x13,
        RESET = 0x15,
        LOCK = 0x16,
        SELECTOR_RETURN = 0x17,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1f,
    }

    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    }

    /// <summary>
    /// The three codes are distinct single bits: 0x02, 0x04 and 0x08.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08,
    }

    /// <summary>
    /// Most codes here name different data than the same number in MASTER_CMD. KEY_M1_INIT is 0x02,
    /// while 0x02 is DEV there and KEY is 0x03. Only the CRC codes, 0x0C and 0x0a agree, so a cast
    /// between the two enums changes meaning.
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
        ME_SEQ_INIT = 0x0a,
        MC_INIT = 0x09,
        MA_INIT = 0x0b,
        INIT_END = 0xFE,
        DRIVER_SLAVE_TEST = 0xEE,
    }

    /// <summary>
    /// Same header shape as SEQ_INDEX: a two-byte pack count at 3–4, a two-byte current pack number
    /// at 5–6, a one-byte last-pack size at 7, and data from 8.
    /// </summary>
    public enum INIT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        INIT_MODE = 2,
        INIT_ALL_PACK_CNT = 3,
        INIT_CUR_PACK_CNT = 5,
        INIT_LAST_PACK_SIZE = 7,
        INIT_DATA = 0x08,
    }

    /// <summary>
    /// Through INotifyPropertyChanged, an implementer can raise PropertyChanged when IsPlaying
    /// changes, so bound views follow it without polling.
    /// </summary>
    public interface ISoundPlayer : INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }

    /// <summary>
    /// Bytes 3–5 follow layer_key_t's field order: active flag, row, then col.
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

    /// <summary>
    /// From byte 6 on, the same offset has a different name in the mod, prog and media groups. For
    /// example, byte 6 is KEY_TYPE, KEY_STEP or MEIDA_BYTE. KEY_ALL_STEP at 18 comes right after
    /// the mod group's two-byte interval at 16–17.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_CMD_TYPE = 2,
        KEY_ALL_STEP = 18,

        KEY_ROW = 3,
        KEY_COL = 4,
        KEY_MODE = 5,

        //for mod key prog

        KEY_TYPE = 6,
        /// <summary>
        /// The mod group follows ModeKeyStruct field by field, each offset being the field's byte
        /// position plus 6. For example, mouseX sits at struct bytes 4–5 and lands at DES_MOUSE_X
        /// 10–11.
        /// </summary>
        DES_ROW = 7,
        DES_COL = 8,
        DES_MOUSE_BUTTON = 9,
        DES_MOUSE_X = 10,
        DES_MOUSE_Y = 12,
        DES_MOUSE_WHEEL = 14,
        MODE = 15,
        KEY_HOT_INTERVAL = 16,

        //for prog key prog
        KEY_STEP = 6,
        /// <summary>
        /// With KEY_STEP taking 6–7, the prog group matches ProgKeyStruct's first six bytes: isRoll
        /// at 8, nullA at PROG_NULL 9, rollDelay at 10–11.
        /// </summary>
        KEY_IS_ROLL = 8,
        PROG_NULL = 9,
        KEY_ROLL_DELAY = 10,

        //for media key prog
        MEIDA_BYTE = 6,
        /// <summary>
        /// The media group at 6–9 matches MediaKeyStruct's four bytes in order, ending with its
        /// private nullA at MEIDA_NULL.
        /// </summary>
        MEIDA_DATA = 7,
        MEIDA_UP_CLEAR = 8,
        MEIDA_NULL = 9,
    }

    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// Holds all three key layouts side by side. Their widths add up to 50 bytes (2 + 12 + 32 + 4),
    /// before any alignment padding the runtime inserts.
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
    /// FACTORY_RESET 0xCC and IAP_MODE 0xDD have the same values as the same-named NaviPageCMD
    /// entries.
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
        ME_SEQ = 0x0a,
        MC = 0x0b,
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
    /// Uses the same offsets as MB_INDEX's non-EQ fields: two-byte speeds at 3–4 and 5–6, then the
    /// custom-RGB flag and R, G, B at 7–10.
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

    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MA_MODE_CMD
    {
        RIPPLE = 0x01,
        LASER = 0x02,
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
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
        CLOSE = 0x1f,
    }

    /// <summary>
    /// The gains are sbyte, so each ranges from -128 to 127. The field widths add up to 14 bytes.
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
    /// SET_RECORD_DEVICE 0x01 and TEST_ADD 0xE0 fall outside the 0x10–0x1F range the other entries
    /// use.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x01,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1f,
        TEST_ADD = 0xE0,
    }

    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MB_INDEX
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

        /// <summary>
        /// The EQ entries reuse offsets 7–10, which IS_CUSTOM_RGB, R, G and B also name, so a
        /// packet holds one set or the other.
        /// </summary>
        EQ_MODE = 7,
        EQ_BUTTOM_MODE = 8,
        EQ_MAIN_GAIN = 9,
        EQ_SPEC_GAIN = 10,
    }

    public struct MB_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    /// <summary>
    /// No fixed offset converts these to MixButtomPageCmd: EQ 0x01 pairs with MB_EQ 0x11, but
    /// BREATH 0x03 pairs with MB_BREATH 0x12.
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
        WIND = 0x09,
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
        CLOSE = 0x1f,
    }

    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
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
        CLOSE = 0x1f,
    }

    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// MODE is at 3, not 2 as in MB_INDEX, which shifts every later field by one byte. Offset 2 has
    /// no name here.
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
        B = 11,
    }

    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    /// <summary>
    /// These codes follow a different order than MixCirclePageCmd: APM_GRADIENT 0x01 pairs with
    /// 0x13 there, and APM_STREAM 0x02 with 0x11.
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
        CLOSE = 0x1f,
    }

    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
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

        CLOSE = 0x1f,
    }

    /// <summary>
    /// The widths add up to 24 bytes: two flags, a ushort step, a uint rollDelay and four private
    /// uint pads.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
        private uint null1;
        private uint null2;
        private uint null3;
        private uint null4;
    }

    /// <summary>
    /// ME_ALL_STEP spans 3–4, and ROLL_DELAY spans four bytes at 14–17 to fit a uint, so STEP
    /// starts at 18. Column comes before row here (5, then 6), the reverse of KEY_PROG_INDEX.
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
    }

    /// <summary>
    /// Eight single bytes plus the 24-byte custom block make 32 bytes per key.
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

    public enum ME_MODE_CMD
    {
        SINGLE = 0x01,
        AREA = 0x02,
        LAZER = 0x03,
        RIPPLE = 0x04,
        CUSTOM = 0x05,
    }

    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// 0x0C (12) equals the bytes before MixEnterStruct.key: 4 for crc_value, 2 for allStep and six
    /// single bytes including the private nullA.
    /// </summary>
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x0C,
    }

    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// A packet carries one RGB triple at 7–9, while MT_Led stores two, normally and breath.
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        COL = 2,
        ROW = 3,
        REGION = 4,
        ACTIVE = 5,
        MODE = 6,
        R = 7,
        G = 8,
        B = 9,
    }

    /// <summary>
    /// 8 bytes: two flag bytes and two 3-byte colours.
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
        NORMALLY = 0x01,
        BREATH = 0x02,
        GRADIENT = 0x03,
    }

    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f,
    }

    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        private byte nullA;
    }

    public enum MediaModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f,
    }

    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1f,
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

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1f,

        /// <summary>
        /// DC, DC_PLUS and PWM at 0x21–0x23 lie above CLOSE 0x1F.
        /// </summary>
        DC = 0x21,
        DC_PLUS = 0x22,
        PWM = 0x23,
    }

    /// <summary>
    /// The sub-struct order follows neither MC_MODE_CMD nor MixCirclePageCmd. blink and apm_reptile
    /// reuse the MC_Breath shape.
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

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1f,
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
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// key is an array reference, so its elements are not stored inline and it stays null until an
    /// array is assigned.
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
    /// led is null in a default MixTop until an array is assigned.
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
        RESET = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1f,
    }

    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1f,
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
    /// NULL 0x00 gives default(NaviPageCMD) a named value.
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
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1f,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        LANGUAGE = 0xFD,
        ABOUT = 0xFE,
        TEST = 0xff,
    }

    /// <summary>
    /// The padding fields bring the total to 32 bytes, matching ME_KeyStruct's per-key size.
    /// </summary>
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte nullA;
        public ushort rollDelay;
        public byte nullB;
        public byte nullC;
        private uint nullD;
        private uint nullE;
        private uint nullF;
        private uint nullG;
        private uint nullH;
        private uint nullI;
    }

    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1f,
    }

    public enum SEQ_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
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
        /// STEP_MOUSE and STEP_COL both name byte 17, so a step carries one or the other there.
        /// </summary>
        STEP_MOUSE = 17,
        STEP_STATUS = 19,
    }

    /// <summary>
    /// Because BLE_MODE1 is 0x00, default(conn_mode_t) is BLE_MODE1.
    /// </summary>
    public enum conn_mode_t
    {
        USB_MODE = 0x0f,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01,
    }

    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }

    /// <summary>
    /// HIGH_POWER_MODE and LOW_POWER_MODE differ only in bit 0x10. POWER_INVALID 0xF0 has that bit
    /// too. LOW_POWER_MODE equals POWER_MODE_BIT, so ToString on 0x10 may return either name.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10,
    }

    #endregion
}
