/*
 * Declares packet header codes and the byte offsets, command codes and fixed-layout structs for
 * fast-connect status, device info and configuration, CRC, battery, combo keys, full-key
 * programming and G24 settings. The *_INDEX enums give positions in a packet. DevCfg,
 * CBKProgStruct and FullKeyProgStruct hold the same data in memory, and the 8-byte header sizes
 * are repeated as the *_OFFSET constants.
 */
using System;

namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// Each value is a different single bit (0x02, 0x04, 0x08, 0x10), so testing one bit tells them
    /// apart.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08,

        FAST_INFO = 0x10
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
        FC_ROM_VERSION = 18
    }
    /// <summary>
    /// DI_SERIAL_NUM at 2 and DI_ROM_VER at 8 leave six bytes, 2–7, for the serial number.
    /// </summary>
    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM = 2,

        DI_ROM_VER = 8
    }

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
        MULTIPLEX_CONFIG=8,
        KEY_DELAY= 9,
        ME_ARGB_SPEED = 10,
        ME_SPREAD_SPEED=12,
        MT_BREATH_SPEED=14,
        MT_GRADIENT_SPEED = 15,
        MULTIPLEX_CONFIG2 = 16,
        MULTIPLEX_CONFIG3 = 17,
        FN_MB_MODE = 18,
        FN_MC_MODE = 19
    }
    /// <summary>
    /// Fields follow DEV_INDEX offsets 2–17 in order and width, from devPlexConfig at DEV_MODE 2 to
    /// multiPlexConfig3 at 17. meArgbSpeed and meSpreadSpeed are the two-byte fields at 10–11 and
    /// 12–13. FN_MB_MODE and FN_MC_MODE (18, 19) have no field here.
    /// </summary>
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

    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3
    }

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2
    }

    /// <summary>
    /// TRIG and MODE share byte 8. From 9 the MOD_, PROG_ and MEIDA_ groups overlap at the same
    /// offsets as KEY_PROG_INDEX.
    /// </summary>
    public enum CBK_CFG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,

        CMD = 2,
        ALL_STEP = 3,
        CNT = 5,
        NUM = 6,
        ACTIVED = 7,
        TRIG = 8,
        MODE = 8,
        MOD_TYPE = 9,
        MOD_DES_ROW = 10,
        MOD_DES_COL = 11,
        MOD_DES_MOUSE_BUTTON = 10,
        MOD_DES_MOUSE_X = 11,
        MOD_DES_MOUSE_Y = 13,
        MOD_DES_MOUSE_WHEEL=15,
        MOD_MODE=16,
        MOD_HOT_INTERVAL = 17,

        PROG_STEP = 9,
        PROG_IS_ROLL = 11,
        PROG_NULL = 12,
        PROG_ROLL_DELAY = 13,

        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11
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

        CBK_CLEAR = 0x08
    }
    public enum CBKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8
    }
    /// <summary>
    /// The four header fields total 8 bytes (4 + 2 + 1 + 1), the value of
    /// CBKP_OFFSET.INIT_STRUCT_OFFSET. key is an array reference, null in a default instance.
    /// </summary>
    public struct CBKProgStruct
    {
        public UInt32 crc_value;

        public UInt16 allStep;
        public byte nullA;
        public byte key_cnt;

        //这里不能用动态列表，因为要用于动态生成结构体偏移，因此写死以下结构
        public CBKStruct[] key;
    }
    public struct CBKProgStruct111
    {
        public UInt32 crc_value;

        public UInt16 allStep;
        public byte is_enabled;
        public byte key_cnt;
    }
    /// <summary>
    /// There is one 32-bit word for each row index, 0 through 4.
    /// </summary>
    public struct CBKStruct
    {
        public byte is_actived;
        public byte mode;

        public MediaKeyStruct media;    //6, 7

        public UInt32 trig_key_row0;
        public UInt32 trig_key_row1;
        public UInt32 trig_key_row2;
        public UInt32 trig_key_row3;
        public UInt32 trig_key_row4;

        public ModeKeyStruct mod;   //8~16
        public ProgKeyStruct prog;  //8~16
    }
    public enum CBKTrigPageCmd
    {
        OPEN = 0x10,

        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0X16,
        CANCEL_DELAY = 0X17,
        CLEAR = 0X18,

        NEXT = 0x19,

        MOD = 0x1a,
        PROG = 0x1b,
        MEDIA= 0x1c,

        SELECTOR_RETURN = 0X1D,

        CLOSE = 0x1F,
    }
    public enum ComboKeyProgPageCmd
    {
        OPEN = 0x10,
        ADD = 0x11,
        DEL = 0x12,
 
        SAVE = 0x14,
        CLEAR = 0x15,
        CHANGE = 0X16,

        SELECTOR_OPEN= 0X1B,
        SELECTOR_RETURN = 0X1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,

        IMPORT = 0x20,
        EXPORT = 0x21
    }
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8
    }
    /// <summary>
    /// crcValue and allStep are four bytes each, giving the 8 of FKP_OFFSET.INIT_STRUCT_OFFSET.
    /// allStep is wider here than in CBKProgStruct, where it is two bytes. key stays null until
    /// allocated.
    /// </summary>
    public struct FullKeyProgStruct
    {
        public UInt32 crcValue;
        public UInt32 allStep;
        public KeyStruct[,] key;
    }

    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,

        MOD = 0x11,
        PROG = 0x12,
        MEDIA = 0x13,

        RESET = 0x15,
        LOCK = 0x16,

        SELECTOR_RETURN = 0X17,

        IMPORT = 0x18,
        EXPORT = 0x19,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,


    }
    /// <summary>
    /// nullA to nullC fill bytes 0–2, so channel is byte 3 and the UInt32 addr starts at byte 4.
    /// </summary>
    public struct G24_Config
    {
        public byte nullA;    //0
        public byte nullB;    //0
        public byte nullC;    //0
        public byte channel;

        public UInt32 addr;
    }
    public enum G24_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,

        CHANNEL = 2
    }

    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0,
        MT_INIT_CMD = 1,
        ME_INIT_CMD = 2,
        MEC_SEQ_INIT_CMD = 3,
        EQ_INIT_CMD = 4
    }

    public enum AboutPageCmd
    {
        OPEN = 0x10,

        COPY_ID = 0X11,

        CLOSE = 0x1F,
    }
}
