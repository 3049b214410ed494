/*
 * Defines the M64F keyboard's codes as enums and structs: packet head and init commands, byte
 * positions for CRC, battery, 2.4G, light, layer, key, device and combo-key packets, page action
 * codes, and structs for whole-keyboard and combo-key data. Many tables repeat the LT67 ones with
 * equal values, but INIT_CMD renumbers most setup commands, so codes from the two namespaces are
 * not interchangeable. Each *_OFFSET equals the byte size of its struct's fields ahead of the key
 * data.
 */
using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.M64F
{
    public enum ASSOCIATE_CMD_INDEX 
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        IS_FORCE_SET = 0x02,
        ASSOCIATE_MODE = 0x03,
    }
    public enum CRC_INDEX
    {
        CRC_LAYER = 0x02,
        CRC_VALUE = 0x03,
    }
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID,
        LAG_TEST,
        CLOSE = 0x1F,
    }
    public enum BAT_CMD_INDEX 
    {
         BAT_LEVEL = 0x02,
    }

    /// <summary>
    /// Each value is a single bit (0x02, 0x04, 0x08, 0x10), so they can be tested with a mask,
    /// though the enum has no [Flags] attribute.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08,
        FAST_INFO = 0x10,
    }
    /// <summary>
    /// INIT_START is 0x00 and INIT_END 0xFE. Against LT67's MASTER_CMD, the CRC, layer and G24
    /// codes match, but most others shift: MB_INIT is 0x06 where MB is 0x05, and ME_INIT 0x08 where
    /// ME is 0x09.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xc1,
        KEY_M2_CRC_INIT = 0xc2,
        CBK_M1_CRC_INIT = 0xc3,
        ME_CRC_INIT = 0xc5,

        INIT_START = 0x00,
        INFO_INIT = 0xf0,

        G24_INIT = 0x0F,
        DEV_INIT = 0x01,
        LIGHT_INIT = 0x10,
        LAYER_KEY_INIT = 0x0c,

        /// <summary>
        /// Each key memory and combo set has a data code and a _SEQ code one higher: 0x02/0x03,
        /// 0x04/0x05, 0x0D/0x0E.
        /// </summary>
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT = 0x03,
        KEY_M2_INIT = 0x04,
        KEY_M2_SEQ_INIT = 0x05,

        CBK_M1_INIT = 0x0D,
        CBK_M1_SEQ_INIT = 0x0E,

        MB_INIT = 0x06,

        MT_INIT = 0x07,
        ME_INIT = 0x08,
        ME_SEQ_INIT = 0x0a,

        MC_INIT = 0x09,
        MA_INIT = 0x0b,

        INIT_END = 0xfe,
        DRIVER_SLAVE_TEST = 0xee,
    }
    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0x00,
        MT_INIT_CMD = 0x01,
        ME_INIT_CMD = 0x02,
        MEC_SEQ_INIT_CMD = 0x03,
        EQ_INIT_CMD = 0x04,
    }

    public enum LIGHT_CFG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        BAOHE_R = 0x02,
        BAOHE_G = 0x03,
        BAOHE_B = 0x04,
    }
    public enum G24_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        CHANNEL = 0x02,
    }
    /// <summary>
    /// 8 bytes under default sequential layout: three null bytes, channel at offset 3 and a 4-byte
    /// addr at 4; G24_INDEX names only CHANNEL, at packet byte 0x02.
    /// </summary>
    public struct G24_Config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public UInt32 addr;
    }
    public struct LightCfg
    {
        public byte baohe_r;
        public byte baohe_g;
        public byte baohe_b;
        public byte nullA;
    }
    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        KEY_LAYER= 0x02,
        KEY_LAYER1_ACTIVE = 0x03,

        LAYER_KEY_ROW = 0x04,
        LAYER_KEY_COL = 0x05,
    }

    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    }
    public enum KEY_MODE
    {
        MOD = 0x00,
        PROG = 0x01,
        MEDIA = 0x02,
    }
    public enum KEY_TYPE
    {
        KEY   = 0x00,
        MOUSE = 0x01,
    }
    /// <summary>
    /// Same positions and aliases as the LT67 table: 0x09 is KEY_TYPE, KEY_STEP and MEIDA_BYTE at
    /// once.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        KEY_CMD_TYPE = 0x02,
        KEY_MEM = 0x03,
        KEY_ALL_STEP = 0x04,

        KEY_ROW = 0x06,
        KEY_COL = 0x07,
        KEY_MODE = 0x08,

        KEY_TYPE = 0x09,

        DES_ROW = 0x0A,
        DES_COL = 0x0B,

        DES_MOUSE_BUTTON = 0x0A,
        DES_MOUSE_X = 0x0B,
        DES_MOUSE_Y = 0x0D,
        DES_MOUSE_WHEEL = 0x0F,
        MODE = 0x10,
        KEY_HOT_INTERVAL = 0x11,
        KEY_STEP = 0x09,
        KEY_IS_ROLL = 0x0b,
        KEY_IS_COMBO_MODE = 0x0c,
        KEY_ROLL_DELAY = 0x0d,



        MEIDA_BYTE = 0x09,
        MEIDA_DATA = 0x0A,
        MEIDA_UP_CLEAR = 0x0B,
        MEIDA_NULL = 0x0C,
    };
    public struct KeyStruct
    {
        public byte mode; 
        public byte locked;
        public MediaKeyStruct media;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    };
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
    /// 0x08 covers FullKeyProgStruct's two UInt32 fields, crcValue and allStep, ahead of key.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x08,
    }
    /// <summary>
    /// MOD, PROG and MEDIA are KEY_MODE's 0–2 plus 0x11; 0x14 has no name, then RESET 0x15 through
    /// EXPORT 0x19.
    /// </summary>
    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,
        MOD,
        PROG ,
        MEDIA,
        RESET = 0x15,
        LOCK ,
        SELECTOR_RETURN,
        IMPORT,
        EXPORT,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    public struct FullKeyProgStruct
    {
        public UInt32 crcValue;
        public UInt32 allStep;
        public KeyStruct[,] key;
    }
    /// <summary>
    /// IMPORT and EXPORT follow CLOSE implicitly, so they are 0x20 and 0x21, outside the 0x10–0x1F
    /// band.
    /// </summary>
    public enum ComboKeyProgPageCmd
    {
        OPEN = 0x10,
        ADD,
        DEL,
        SAVE = 0x14,
        CLEAR,
        CHANGE,

        SELECTOR_OPEN = 0x1B,
        SELECTOR_RETURN,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,

        IMPORT,
        EXPORT,
    }
    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 0x02,
        FC_MB_ACTIVE = 0x03,
        FC_MB_MODE = 0x04,
        FC_EQ_STREAM_SPEED = 0x05,
        FC_EQ_SPEC_SPEED = 0x07,
        FC_EQ_SPEC_COUNT = 0x09,
        FC_EQ_MAIN_GAIN = 0x0a,
        FC_EQ_SPEC_GAIN = 0x0b,
        FC_LIGHT_SYNC_ACTIVE = 0x11,
        FC_ROM_VERSION = 0x12,
    }
    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM = 0x02,
        DI_ROM_VER = 0x08,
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

        ME_ARGB_SPEED = 0x0a,
        ME_SPREAD_SPEED = 0x0c,

        MT_BREATH_SPEED = 0x0e,
        MT_GRADIENT_SPEED = 0x0F,
        MULTIPLEX_CONFIG2 = 0x10,
        MULTIPLEX_CONFIG3 = 0x11,
        FN_MB_MODE = 0x12,
        FN_MC_MODE = 0x13,
    }
    public struct DevCfg
    {
        public byte devPlexConfig;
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

        public byte multiPlexConfig2;
        public byte multiPlexConfig3;
    }
    public enum CBK_CMD
    {
        CBK_TRIG1_SET = 0x01,
        CBK_TRIG2_SET = 0x02,
        CBK_SET = 0x03,
        CBK_REMOVE = 0x04,

        CBK_IMPORT = 0x05,
        CBK_IMPORT_START = 0x06,
        CBK_IMPORT_GET = 0x07,

        CBK_CLEAR = 0x08,
    }
    /// <summary>
    /// As in KEY_PROG_INDEX, one byte can carry several names: TRIG and MODE share 0x08, and the
    /// MOD_, PROG_ and MEIDA_ entries reuse KEY_PROG_INDEX values (MOD_DES_MOUSE_Y 0x0D like
    /// DES_MOUSE_Y). ALL_STEP spans 0x03–0x04.
    /// </summary>
    public enum CBK_CFG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,

        CMD = 0x02,
        ALL_STEP = 0x03,

        CNT = 0x05,
       NUM = 0x06,
          ACTIVED = 0x07,
          TRIG = 0x08,

          MODE = 0x08,

        MOD_TYPE = 0x09,

        MOD_DES_ROW = 0x0A,
        MOD_DES_COL = 0x0B,

        MOD_DES_MOUSE_BUTTON = 0x0A,
        MOD_DES_MOUSE_X = 0x0B,
        MOD_DES_MOUSE_Y = 0x0D,
        MOD_DES_MOUSE_WHEEL = 0x0F,
        MOD_MODE = 0x10,
        MOD_HOT_INTERVAL = 0x11,


        PROG_STEP = 0x09,
        PROG_IS_ROLL = 0x0b,
        KEY_IS_COMBO_MODE = 0x0c,
        PROG_ROLL_DELAY = 0x0d,

        MEIDA_BYTE = 0x09,
        MEIDA_DATA = 0x0A,
        MEIDA_UP_CLEAR = 0x0B,

    }
    /// <summary>
    /// 0x08 is CBKProgStruct's header: crc_value 4 bytes, allStep 2, nullA and key_cnt 1 each.
    /// </summary>
    public enum CBKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x08,
    }
    /// <summary>
    /// The MarshalAs attribute makes Marshal treat key as 16 CBKStruct entries stored inline; it
    /// does not allocate the managed array, which stays null until assigned.
    /// </summary>
    public struct CBKProgStruct
    {
        public UInt32 crc_value;
        public UInt16 allStep;
        public byte nullA;
        public byte key_cnt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public CBKStruct[] key;
    }

    /// <summary>
    /// Shares CBKProgStruct's first 8 bytes, with is_enabled where that struct has nullA, and
    /// carries no key array.
    /// </summary>
    public struct CBKProgStruct111
    {
        public UInt32 crc_value;
        public UInt16 allStep;
        public byte is_enabled;
        public byte key_cnt;
    }

    public struct CBKStruct
    {
        public byte is_actived;
        public byte mode;
        public MediaKeyStruct media;
        public UInt32 trig_key_row0;
        public UInt32 trig_key_row1;
        public UInt32 trig_key_row2;
        public UInt32 trig_key_row3;
        public UInt32 trig_key_row4;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    /// <summary>
    /// Implicit values run past CANCEL_DELAY: CLEAR is 0x18 through MEDIA 0x1C, and SELECTOR_RETURN
    /// and ERROR land on 0x1D and 0x1E, the codes most page enums use for SUB_CLOSE and
    /// SUB_CLOSE_OVER.
    /// </summary>
    public enum CBKTrigPageCmd
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,
        ATK_ADD,
        ATK_ADD_COMPLETE,

        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,

        CLEAR,
        NEXT,
        MOD,
        PROG,
        MEDIA,
        SELECTOR_RETURN,
        ERROR,
        CLOSE = 0x1F,
    }
}
