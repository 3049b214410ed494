/*
 * Declares the M75F command codes, packet byte positions and settings layouts. The using directive
 * brings in the M64F structs MediaKeyStruct, ModeKeyStruct and ProgKeyStruct, which KeyStruct and
 * CBKStructR6 embed. Because this namespace declares its own MASTER_CMD, that simple name resolves
 * here before the imported one. Most index enums start with PACK_HEAD at 0 and MASTER at 1, and
 * several let different layouts reuse the same positions.
 */
using RenraDex.Keyboard.M64F;

namespace RenraDex.Keyboard.M75F
{
    public enum ASSOCIATE_CMD_INDEX
    {
        PACK_HEAD,
        MASTER,
        IS_FORCE_SET,
        ASSOCIATE_MODE
    }

    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID,
        CLOSE = 0x1f
    }

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 0x02,
    }

    /// <summary>
    /// 8 equals the widths of the CBKProgStruct fields ahead of key: 4 for crc_value, 2 for allStep
    /// and two single bytes.
    /// </summary>
    public enum CBKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8 //CRC4 + CNT_2 + STEP_2
    }

    /// <summary>
    /// key is an array reference and is null in a default value. CBKProgStruct111 has the same four
    /// leading field widths but no key.
    /// </summary>
    public struct CBKProgStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;
        public CBKStructR6[] key; //[12]
    }

    public struct CBKProgStruct111
    {
        public uint crc_value;
        public ushort allStep;
        public byte is_enabled;

        public byte key_cnt;
    }

    /// <summary>
    /// mod and prog are held by value alongside media, so every entry carries all three layouts
    /// whatever its mode. The six trig_key_row fields are 32 bits each.
    /// </summary>
    public struct CBKStructR6
    {
        public byte is_actived;
        public byte mode;//key
        public MediaKeyStruct media;
        public uint trig_key_row0;
        public uint trig_key_row1;
        public uint trig_key_row2;
        public uint trig_key_row3;
        public uint trig_key_row4;
        public uint trig_key_row5;

        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    public enum CBKTrigPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,

        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,

        CLEAR = 0x18,//复位层
        NEXT = 0x19,
        MOD = 0x1a,
        PROG = 0x1b,
        MEDIA = 0x1c,
        SELECTOR_RETURN = 0x1d,
        CLOSE = 0x1f
    }

    /// <summary>
    /// From MODE at 8 onward, positions match KEY_PROG_INDEX from KEY_MODE onward: mod uses 9–17,
    /// prog 9–14 and media 9–11. TRIG, declared after ACTIVED, also gets 8, and the row and column
    /// positions 10–11 coincide with mouse button and X.
    /// </summary>
    public enum CBK_CFG_INDEX
    {
        PACK_HEAD,
        MASTER,
        CMD,
        ALL_STEP = 0x3,
        CNT = 0x5,
        NUM = 0x6,
        ACTIVED = 0x7,
        TRIG, //6

        MODE = 0x8,
        MOD_TYPE,
        MOD_DES_ROW,
        MOD_DES_COL,
        MOD_DES_MOUSE_BUTTON = 0xa,
        MOD_DES_MOUSE_X = 0xb,
        MOD_DES_MOUSE_Y = 0xd,//int16
        MOD_DES_MOUSE_WHEEL = 0xf,
        MOD_MODE = 0x10,
        MOD_HOT_INTERVAL = 0x11,

        PROG_STEP = 0x9,
        PROG_IS_ROLL = 0xb,
        KEY_IS_COMBO_MODE = 0xc,
        PROG_ROLL_DELAY = 0xd,

        MEIDA_BYTE = 0x9,
        MEIDA_DATA = 0xa,
        MEIDA_UP_CLEAR = 0xb
    }

    /// <summary>
    /// CBK_REMOVE counts on from CBK_SET as 4, CBK_IMPORT_START and CBK_IMPORT_GET are 6 and 7, and
    /// CBK_CLEAR is 8.
    /// </summary>
    public enum CBK_CMD
    {
        CBK_TRIG1_SET = 0x01,
        CBK_TRIG2_SET,//DMA传输

        CBK_SET = 0x3,
        CBK_REMOVE,

        CBK_IMPORT = 0x5,
        CBK_IMPORT_START,
        CBK_IMPORT_GET,

        CBK_CLEAR
    }

    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE
    }

    public enum ComboKeyProgPageCmd
    {
        OPEN = 0x10,
        ADD = 0x11,
        DEL = 0x12,

        SAVE = 0x14,
        CLEAR = 0x15,
        CHANGE = 0x16,

        SELECTOR_OPEN = 0x1b,
        SELECTOR_RETURN = 0x1c,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1e,
        CLOSE = 0x1f,

        IMPORT = 0x20,
        EXPORT = 0x21
    }

    /// <summary>
    /// Members run from 0 to 19 with no gaps. DevCfg fields follow DEV_MODE (2) through
    /// MULTIPLEX_CONFIG3 (16) in order, with devPlexConfig at DEV_MODE. FN_MB_MODE to FN_MW_MODE
    /// (17–19) have no DevCfg field.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD,
        MASTER,
        DEV_MODE,//0:Meta 1:源厂 Meta

        KEY_MEM_NUM,
        BRIGHT,
        MC_BRIGHT,
        MC_SYNC,
        MW_BRIGHT,
        MW_SYNC,

        MULTIPLEX_CONFIG,
        KEY_DELAY,
        ME_ARGB_SPEED,
        ME_SPREAD_SPEED,
        MT_BREATH_SPEED,
        MT_GRADIENT_SPEED,

        MULTIPLEX_CONFIG2,
        MULTIPLEX_CONFIG3,

        FN_MB_MODE,
        FN_MC_MODE,
        FN_MW_MODE,
    }

    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM = 0x2,
        DI_ROM_VER = 0x8
    }

    public struct DevCfg
    {
        public byte devPlexConfig;
        public byte keyMemNum;
        public byte bright;//锁底板合盖亮度

        public byte circleBright;
        public byte circleSync;

        public byte wheelBright;
        public byte wheelSync;

        public byte multiPlexConfig;
        public byte keyDelay;
        public byte meArgbSpeed;
        public byte meSpreadSpeed;
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;
        public byte multiPlexConfig2;
        public byte multiPlexConfig3;
    }

    /// <summary>
    /// The EQ speeds at 5 and 7 leave two positions each. From FC_EQ_SPEC_GAIN at 11 up to
    /// FC_LIGHT_SYNC_ACTIVE at 0x11 there are six positions, the count of spec_gain fields in
    /// MB_Eq.
    /// </summary>
    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 0x2,
        FC_MB_ACTIVE,
        FC_MB_MODE,
        FC_EQ_STREAM_SPEED,
        FC_EQ_SPEC_SPEED = 0x7,
        FC_EQ_SPEC_COUNT = 0x9,
        FC_EQ_MAIN_GAIN,
        FC_EQ_SPEC_GAIN,
        FC_LIGHT_SYNC_ACTIVE = 0x11,
        FC_ROM_VERSION = 0x12
    }

    /// <summary>
    /// 8 equals the two four-byte fields ahead of key in FullKeyProgStruct, whose allStep is a uint
    /// rather than a ushort.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8 //CRC4 + CNT_2 + STEP_2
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
        IMPORT = 0x18,
        EXPORT = 0x19,
        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1e,
        CLOSE = 0x1f
    }

    public struct FullKeyProgStruct
    {
        public uint crcValue;//crc
        public uint allStep;
        public KeyStruct[,] key; //[25][8]
    }

    public struct G24_Config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public uint addr; //digit is high
    }

    public enum G24_INDEX
    {
        PACK_HEAD,
        MASTER,
        CHANNEL,
    }

    /// <summary>
    /// Each value is a single distinct bit: 0x02, 0x04, 0x08 and 0x10.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08,
        FAST_INFO = 0x10,
    }

    public enum INDICATOR_INDEX
    {
        PACK_HEAD,
        MASTER,
        INDEX,
        ACTIVE,
        MODE,
        R,
        G,
        B,
    }

    /// <summary>
    /// The CRC codes 0xc1–0xc5 equal those of MASTER_CMD, but most other init codes differ:
    /// DEV_INIT is 0x01 where MASTER_CMD.DEV is 0x02.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xc1,
        KEY_M2_CRC_INIT = 0xc2,
        CBK_M1_CRC_INIT = 0xc3,
        ME_CRC_INIT = 0xc5,

        INIT_START = 0x00,

        INFO_INIT = 0xf0,
        G24_INIT = 0x0f,
        DEV_INIT = 0x01,

        LIGHT_INIT = 0x11,

        LAYER_KEY_INIT = 0x0c,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT = 0x03,
        KEY_M2_INIT = 0x04,
        KEY_M2_SEQ_INIT = 0x05,
        CBK_M1_INIT = 0x0d,
        CBK_M1_SEQ_INIT = 0x0e,
        MB_INIT = 0x06,
        MT_INIT = 0x07,
        ME_INIT = 0x08,
        ME_SEQ_INIT = 0x0a,
        MC_INIT = 0x09,
        MW_INIT = 0x0b,
        INDICATOR_INIT = 0x10,
        INIT_END = 0xfe,

        DRIVER_SLAVE_TEST = 0xee
    }

    /// <summary>
    /// The pack counts at 3 and 5 leave two positions each, the last size takes 7, and data starts
    /// at 8.
    /// </summary>
    public enum INIT_INDEX
    {
        PACK_HEAD,
        MASTER,		  //0xaa
        INIT_MODE,   //初始化模式值
        INIT_ALL_PACK_CNT = 0x3,  //初始化包总数
        INIT_CUR_PACK_CNT = 0x5,  //初始化当前包数
        INIT_LAST_PACK_SIZE = 0x7,//初始化最后帧数据大小
        INIT_DATA = 0x8 //thrid index
    }

    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD,
        MASTER,
        KEY_LAYER, //layer1未按下激活layer2标志 0表示layer1 1表示layer2
        KEY_LAYER1_ACTIVE, //layer1是否激活 true激活 false未激活
        LAYER_KEY_ROW,
        LAYER_KEY_COL,
    }

    public enum KEY_MODE
    {
        MOD = 0,
        PROG = 1,
        MEDIA = 2,
    }

    /// <summary>
    /// Three overlapping layouts start at 9, one for each KEY_MODE value (MOD 0, PROG 1, MEDIA 2):
    /// mod from KEY_TYPE 9 to 18, prog 9–14 and media 9–12. Within mod, DES_ROW and DES_COL (10,
    /// 11) share positions with DES_MOUSE_BUTTON and the start of DES_MOUSE_X.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD,
        MASTER,
        KEY_CMD_TYPE,

        KEY_MEM = 3,
        KEY_ALL_STEP = 4,

        KEY_ROW = 6,
        KEY_COL,
        KEY_MODE,
        KEY_TYPE,

        //des key start ~~~~~
        DES_ROW,
        DES_COL,
        //des key end ~~~~~
        //des mouse start ~~~~~
        DES_MOUSE_BUTTON = 10,//0 -> left 1 -> right 2 -> middle (touch num)
        DES_MOUSE_X = 11,//-128-127:left or right
        DES_MOUSE_Y = 13,//-128-127:down or up
        DES_MOUSE_WHEEL = 15,//up or down
        //des mouse end ~~~~~
        MODE = 16,
        KEY_HOT_INTERVAL = 17,

        KEY_STEP = 9,
        KEY_IS_ROLL = 11,
        KEY_IS_COMBO_MODE = 12,
        KEY_ROLL_DELAY = 13,

        //11 bytes can data for program and custom key
        MEIDA_BYTE = 9,
        MEIDA_DATA,
        MEIDA_UP_CLEAR,
        MEIDA_NULL
    }

    public enum KEY_TYPE
    {
        KEY=0,
        MOUSE=1
    }

    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL,
        CLOSE = 0x1f
    }

    /// <summary>
    /// mode comes before locked here, the reverse of ME_KeyStruct. All three sub-structs are held
    /// by value.
    /// </summary>
    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public MediaKeyStruct media;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    public enum LIGHT_CFG_INDEX
    {
        PACK_HEAD,
        MASTER,
        BAOHE_R,
        BAOHE_G,
        BAOHE_B
    }

    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD,
        MT_INIT_CMD,
        ME_INIT_CMD,
        MEC_SEQ_INIT_CMD,
        EQ_INIT_CMD
    }

    public struct LightCfg
    {
        public byte baohe_r;
        public byte baohe_g;
        public byte baohe_b;
        public byte nullA;
    }

    /// <summary>
    /// Uses the same names as the M64F MASTER_CMD, but LIGHT_CFG moves to 0x12, MW (0x10) and
    /// INDICATOR (0x11) are added, and LAG_TEST is absent. A cast between the two enums keeps the
    /// number, not the name: 0x10 is LIGHT_CFG in one and MW in the other.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xc1,
        KEY_M2_CRC = 0xc2,
        CBK_CRC = 0xc3,
        ME_CRC = 0xc5,
       
        //接口
        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,
        DEV = 0x02,
        LIGHT_CFG = 0x12,

        KEY_LAYER = 0x0c,
        KEY = 0x03,
        KEY_SEQ = 0x04,
        CBK = 0x0d,
        CBK_SEQ = 0x0e,
        MB = 0x05,
        MB_EQ = 0x06,
        MA = 0x07,
        MT = 0x08,
        ME = 0x09,
        ME_SEQ = 0x0a,
        MC = 0x0b,
        MW = 0x10,
        INDICATOR = 0x11,

        G24_SET = 0x0f,
        ASSOCIATE_CMD = 0xab,//合联
        BAT = 0xb1,
        HOOK_OP = 0xe1,
        HOOK_ED = 0xe2,
        //04 FC
        DRIVER_OP = 0xf1,
        DRIVER_ED = 0xf2,
        FN_OP = 0xf3,
        FN_ED = 0xf4,
        //04 FC
        PLAY_NEXT = 0xF5,
        PLAY_PREVIOUS = 0xF6,
        PLAY_PAUSE = 0xF7,
        SAVE_END = 0xfe,

        FACTORY_RESET = 0xcc,//恢复出厂设置
        IAP_MODE = 0xdd
    }
}
