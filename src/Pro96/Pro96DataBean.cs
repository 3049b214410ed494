/*
 * Command codes, page enums that each open at 0x10 and close at 0x1F, *_INDEX enums that number
 * positions from PACK_HEAD 0 and MASTER 1, and settings structs whose field order those indexes
 * follow. No methods act on them. Because they are declared in the Pro96 namespace, each is a
 * distinct type from any same-named type in another namespace. Values move across only by copying
 * fields or casting enum numbers.
 */
namespace RenraDex.Keyboard.Pro96
{
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID = 0x11,
        CLOSE = 0x1F,
    }

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 0x02,
    }

    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE,
    }

    /// <summary>
    /// MULTIPLEX_CONFIG2 (16) fills the slot after MT_GRADIENT_SPEED (15). FN_MB_MODE and
    /// FN_MC_MODE sit at 17 and 19, leaving 18 unnamed.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        DEV_MODE,
        KEY_MEM_NUM,
        BRIGHT,
        MC_BRIGHT = 6,
        MC_IS_SYNC,
        MULTIPLEX_CONFIG,
        KEY_DELAY,
        ME_ARGB_SPEED,
        ME_SPREAD_SPEED = 12,
        MT_BREATH_SPEED = 14,
        MT_GRADIENT_SPEED = 15,
        MULTIPLEX_CONFIG2 = 16,
        FN_MB_MODE = 17,
        FN_MC_MODE = 19,
    }

    /// <summary>
    /// Counting each ushort as two bytes, every field up to multiPlexConfig2 sits two below its
    /// DEV_INDEX value: devMode 0 → 2, nullC 3 → unnamed 5, meArgbSpeed 8 → 10, multiPlexConfig2 14
    /// → 16.
    /// </summary>
    public struct DevCfg
    {
        public byte devMode;
        public byte keyMemNum;
        public byte bright;
        public byte nullC;
        public byte circleBright;
        public byte circleSync;
        public byte multiPlexConfig;
        public byte keyDelay;
        public ushort meArgbSpeed;
        public ushort meSpreadSpeed;
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;
        public byte multiPlexConfig2;
        public byte nullB;
    }

    /// <summary>
    /// FC_EQ_STREAM_SPEED to FC_EQ_SPEC_GAIN are the MB_Eq fields shifted by three: stream_speed 2
    /// → 5, spec_speed 4 → 7, spec_count 6 → 9. The six gains then fill 11 to 16, before
    /// FC_LIGHT_SYNC_ACTIVE at 17.
    /// </summary>
    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 2,
        FC_MB_ACTIVE,
        FC_MB_MODE,
        FC_EQ_STREAM_SPEED,
        FC_EQ_SPEC_SPEED = 7,
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN,
        FC_EQ_SPEC_GAIN,
        FC_LIGHT_SYNC_ACTIVE = 17,
        FC_ROM_VERSION,
    }

    /// <summary>
    /// 8 is also the value of INIT_INDEX.INIT_DATA.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8,
    }

    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,
        MOD = 0X11,
        PROG = 0X12,
        MEDIA = 0x13,
        RESET = 0x15,
        LOCK = 0x16,
        SELECTOR_RETURN = 0x17,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        /// <summary>
        /// key is an array, so copies of this struct share one KeyStruct grid, and it is null by
        /// default.
        /// </summary>
        public KeyStruct[,] key;
    }

    /// <summary>
    /// Each value is a different single bit.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0X04,
        MASTER_PROC = 0x08,
    }

    /// <summary>
    /// Past the CRC codes, these numbers differ from MASTER_CMD. ME_INIT is 0x08 and MC_INIT is
    /// 0x09, where MASTER_CMD has ME 0x09 and MC 0x0B, and MA_INIT 0x0B equals MASTER_CMD.MC.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xC1,
        KEY_M2_CRC_INIT,
        ME_CRC_INIT = 0xC5,

        INIT_START = 0x00,
        DEV_INFO = 0xF0,
        DEV_INIT = 0x01,
        LAYER_KEY_INIT = 0x0C,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT,
        KEY_M2_INIT,
        KEY_M2_SEQ_INIT,
        MB_INIT,
        MT_INIT,
        ME_INIT,
        ME_SEQ_INIT = 0x0A,
        MC_INIT = 0x09,
        MA_INIT = 0x0B,
        INIT_END = 0xFE,

        DRIVER_SLAVE_TEST = 0xEE,
    }

    /// <summary>
    /// INIT_ALL_PACK_CNT (3) and INIT_CUR_PACK_CNT (5) are two apart, and so are 5 and
    /// INIT_LAST_PACK_SIZE (7). INIT_DATA follows at 8.
    /// </summary>
    public enum INIT_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        INIT_MODE,
        INIT_ALL_PACK_CNT,
        INIT_CUR_PACK_CNT = 5,
        INIT_LAST_PACK_SIZE = 7,
        INIT_DATA,
    }

    /// <summary>
    /// IsPlaying has only a getter. Change notice comes through the PropertyChanged event of
    /// INotifyPropertyChanged.
    /// </summary>
    public interface ISoundPlayer : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }

    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        KEY_LAYER,
        KEY_LAYER1_ACTIVE,
        LAYER_KEY_ROW,
        LAYER_KEY_COL,
    }

    /// <summary>
    /// From 6 on, three layouts share values: KEY_TYPE, KEY_STEP and MEIDA_BYTE are all 6, and
    /// DES_COL, KEY_IS_ROLL and MEIDA_UP_CLEAR are all 8. DES_MOUSE_X 10, DES_MOUSE_Y 12 and
    /// DES_MOUSE_WHEEL 14 step by two, so each mouse axis spans two positions.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        KEY_CMD_TYPE,
        KEY_ROW,
        KEY_COL,
        KEY_MODE,
        KEY_TYPE,
        DES_ROW,
        DES_COL,
        DES_MOUSE_BUTTON,
        DES_MOUSE_X,
        DES_MOUSE_Y = 12,
        DES_MOUSE_WHEEL = 14,
        MODE,
        KEY_HOT_INTERVAL,
        KEY_STEP = 6,
        KEY_IS_ROLL = 8,
        PROG_NULL,
        KEY_ROLL_DELAY,

        MEIDA_BYTE = 6,
        MEIDA_DATA,
        MEIDA_UP_CLEAR,
        MEIDA_NULL,

        KEY_ALL_STEP = 18,
    }

    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,
    }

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
        MT_INIT_CMD,
        ME_INIT_CMD,
        MEC_SEQ_INIT_CMD,
        EQ_INIT_CMD,
    }

    /// <summary>
    /// All values are distinct and each fits in one byte. KEY_LAYER 0x0C is declared between DEV
    /// 0x02 and KEY 0x03, so the declaration order is not numeric.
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
        FN_OP = 0XF3,
        FN_ED = 0xF4,
        PLAY_NEXT = 0xF5,
        PLAY_PREVIOUS = 0xF6,
        PLAY_PAUSE = 0xF7,
        SAVE_END = 0xFE,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0XDD,
    }

    /// <summary>
    /// SPEED1 3 and SPEED2 5 are two apart. R, G and B follow IS_CUSTOM_RGB at 7.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        MODE,
        SPEED1,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R,
        G,
        B,
    }

    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }

    public enum MA_MODE_CMD
    {
        RIPPLE = 0x01,
        LASER,
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }

    /// <summary>
    /// The four bytes of MB_Normally followed by a ushort speed1.
    /// </summary>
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

        CLOSE = 0x1F,
    }

    /// <summary>
    /// The gains are sbyte, from -128 to 127. The six fixed gain fields follow one spec_count byte.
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
    /// SET_RECORD_DEVICE 0x01 and TEST_ADD 0xE0 lie outside the 0x10 to 0x1F band used by the other
    /// codes.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x01,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,
        TEST_ADD = 0xE0,
    }

    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }

    /// <summary>
    /// EQ_MODE to EQ_SPEC_GAIN reuse 7 to 10, the values of IS_CUSTOM_RGB to B, so each of those
    /// values has two names.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        MODE,
        SPEED1,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R,
        G,
        B,

        EQ_MODE = 7,
        EQ_BUTTOM_MODE,
        EQ_MAIN_GAIN,
        EQ_SPEC_GAIN,
    }

    public struct MB_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    public enum MB_MODE_CMD
    {
        EQ = 0x01,
        NORMALLY,
        BREATH,
        GRADIENT,
        STREAM,
        STAR,
        ROLL,
        RIPPLE,
        WIND,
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

    public enum MB_WindPageCmd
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

    /// <summary>
    /// The four bytes of MC_Normally plus a ushort speed1.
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

    /// <summary>
    /// One position later than MA_INDEX and MB_INDEX: MODE is 3, SPEED1 is 4 and SPEED2 is 6, and
    /// position 2 has no name.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        MODE = 3,
        SPEED1,
        SPEED2 = 6,
        IS_CUSTOM_RGB = 8,
        R,
        G,
        B,
    }

    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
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

    /// <summary>
    /// Like the other MC_ page enums, it has only OPEN 0x10 and CLOSE 0x1F.
    /// </summary>
    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
}
