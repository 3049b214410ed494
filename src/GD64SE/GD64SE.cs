/*
 * Declares the GD64SE command codes, packet byte offsets and settings structs: head, master and
 * init command values, index enums that place each field at a byte position, page codes for the
 * about, full-key-programming and attach pages, and the device-config, key and full-key-program
 * records. Nothing here executes. Other code compares against or writes these numbers, so editing
 * one changes what is sent or recognised.
 */
using System.Runtime.Serialization.Formatters;
using System.Windows;
using System.Windows.Interop;

namespace RenraDex.Keyboard.GD64SE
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
    public enum CRC_INDEX
    {
        CRC_LAYER = 0x02,
        CRC_VALUE = 0x03
    }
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
    /// This is 16 bytes. The fields from devMode to mtGradientSpeed appear in DEV_INDEX at their
    /// struct offset plus 2; for example, meSpreadSpeed at 10 lands on 0x0C.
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
    /// 0x0008 equals crcValue plus allStep, the two uint fields that come before key in
    /// FullKeyProgStruct.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x0008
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
    /// All values are distinct, and ME_SEQ_INIT 0x0A is listed before MC_INIT 0x09. The CRC init
    /// codes equal MASTER_CMD's 0xC1, 0xC2 and 0xC5.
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
    /// The counts at 3 and 5 are two bytes wide, the last packet size at 7 is one byte, and the
    /// data begins at 8.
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
    /// IsPlaying is read-only, and listeners learn of changes through the inherited PropertyChanged
    /// event.
    /// </summary>
    public interface ISoundPlayer : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }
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
    /// From 0x06 up, the same bytes hold a mod, program or media layout, so KEY_TYPE, KEY_STEP and
    /// MEIDA_BYTE all equal 0x06. The mouse X and Y fields at 0x0A and 0x0C are two bytes each, and
    /// KEY_ALL_STEP at 0x12 follows the two-byte interval at 0x10.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,
        KEY_CMD_TYPE = 0x02,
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
    /// All 29 values are distinct, so a received command byte maps back to exactly one name.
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
    /// The speeds at 3 and 5 take two bytes each, followed by the colour flag at 7 and RGB at 8 to
    /// 0x0A.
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
    /// <summary>
    /// Only OPEN and CLOSE exist, at the shared 0x10 and 0x1F codes.
    /// </summary>
    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }
    /// <summary>
    /// Each value plus 0x10 gives 0x11 or 0x12, but no attach page enum declaring those codes
    /// appears in this namespace.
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
}
