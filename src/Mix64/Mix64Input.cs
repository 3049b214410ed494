/*
 * Defines the Mix64 protocol numbers and a few data shapes: *_INDEX enums for packet positions,
 * and command codes in MASTER_CMD, INIT_CMD, HEAD_CMD and the per-area *_CMD enums. It also holds
 * page command codes, structs for device and key-programming settings, and ISoundPlayer. Several
 * index enums give one position several names, one per kind of key, so the same byte is read as a
 * key, mouse, programming or media field. Many enums and structs repeat ones in the MOON65
 * namespace with the same numbers, but they are separate types.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// IS_FORCE_SET at 2 comes before the mode value at 3. Head and command keep positions 0 and 1,
    /// as in the other index enums here that name them.
    /// </summary>
    public enum ASSOCIATE_CMD_INDEX
    {

        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令

        IS_FORCE_SET = 2,       //是否强制设置
        ASSOCIATE_MODE = 3,     //立即模式值
    }
    /// <summary>
    /// The same numbers as about_page_cmd in the MOON65 namespace, without LAG_TEST.
    /// </summary>
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID = 0x11,
        CLOSE = 0x1f,
    }
    /// <summary>
    /// Only one position is named; the level sits at 2, right after the head and command.
    /// </summary>
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2,
    }

    /// <summary>
    /// INIT_STRUCT_OFFSET equals the size of CBKProgStruct's crc_value, allStep, nullA and key_cnt:
    /// 4 + 2 + 1 + 1 = 8 bytes.
    /// </summary>
    public enum CBKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8,     //结构数据开始偏移（用于生成CRC）
    }

    /// <summary>
    /// key_cnt is a byte, so it counts at most 255. default(CBKProgStruct) leaves key null until an
    /// array is assigned.
    /// </summary>
    public struct CBKProgStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;

        public CBKStruct[] key;
    }

    /// <summary>
    /// Has the same 8-byte header as CBKProgStruct, with is_enabled in nullA's place, but no key
    /// array.
    /// </summary>
    public struct CBKProgStruct111
    {
        public uint crc_value;
        public ushort allStep;
        public byte is_enabled;
        public byte key_cnt;
    }

    /// <summary>
    /// Same field order as combo_key_t in the MOON65 namespace. The five uint trig_key_row fields
    /// give 160 bits.
    /// </summary>
    public struct CBKStruct
    {
        public byte is_actived;

        //按下键
        public byte mode;
        public MediaKeyStruct media;
        public uint trig_key_row0; //left-1
        public uint trig_key_row1;
        public uint trig_key_row2;
        public uint trig_key_row3;
        public uint trig_key_row4;//right-125

        //执行命令
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }
    /// <summary>
    /// Same numbers as cbk_trig_page_cmd, but a separate type, so moving a value between the two
    /// needs an explicit cast.
    /// </summary>
    public enum CBKTrigPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,

        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLEAR = 0x18,
        NEXT = 0x19,

        MOD = 0x1a,
        PROG = 0x1b,
        MEDIA = 0x1c,

        SELECTOR_RETURN = 0x1d,

        CLOSE = 0x1f,
    }

    public enum CBK_CFG_INDEX
    {
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令

        CMD = 2,
        ALL_STEP = 3,

        /// <summary>
        /// CNT, NUM and ACTIVED at 5, 6 and 7 follow ALL_STEP, which spans 3 and 4.
        /// </summary>
        CNT = 5,
        NUM = 6,
        ACTIVED = 7,
        /// <summary>
        /// TRIG and MODE both name 8, and the MOD_, PROG_ and MEIDA_ groups below all start at 9.
        /// Each group is one reading of the same positions, and 9 cast back to this enum cannot say
        /// which group it came from.
        /// </summary>
        TRIG = 8,

        //模式
        MODE = 8,

        //修饰键
        MOD_TYPE = 9,
        MOD_DES_ROW = 10,
        MOD_DES_COL = 11,
        /// <summary>
        /// The mouse names overlay the row and column at 10 and 11. MOD_DES_MOUSE_X spans 11–12 and
        /// MOD_DES_MOUSE_Y spans 13–14, matching mod_key_t's ushort ms_x and ms_y, and the wheel
        /// sits at 15.
        /// </summary>
        MOD_DES_MOUSE_BUTTON = 10,
        MOD_DES_MOUSE_X = 11,
        MOD_DES_MOUSE_Y = 13,
        MOD_DES_MOUSE_WHEEL = 15,

        MOD_MODE = 16,
        MOD_HOT_INTERVAL = 17,

        //编程键
        PROG_STEP = 9,
        /// <summary>
        /// PROG_STEP spans 9–10 before PROG_IS_ROLL at 11. PROG_ROLL_DELAY starts at 13, after the
        /// single PROG_NULL at 12.
        /// </summary>
        PROG_IS_ROLL = 11,
        PROG_NULL = 12,
        PROG_ROLL_DELAY = 13,


        //媒体键
        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11,
    }
    /// <summary>
    /// The import is split across CBK_IMPORT, CBK_IMPORT_START and CBK_IMPORT_GET at 5, 6 and 7.
    /// </summary>
    public enum CBK_CMD
    {
        CBK_TRIG1_SET = 0x1,
        CBK_TRIG2_SET = 0x2,
        CBK_SET = 0x3,
        CBK_REMOVE = 0x4,
        CBK_IMPORT = 0x5,
        CBK_IMPORT_START = 0x6,
        CBK_IMPORT_GET = 0x7,
        CBK_CLEAR = 0x8,
    }


    public enum CRC_INDEX
    {
        CRC_LAYER = 2,      //CRC层
        CRC_VALUE = 3,       //CRC值
    }

    /// <summary>
    /// Same numbers as combo_key_prog_page_cmd in the MOON65 namespace, but a separate type.
    /// </summary>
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
        EXPORT = 0x21,
    }

    public enum DEV_INDEX
    {
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令

        DEV_MODE = 2,           //设备模式
        KEY_MEM_NUM = 3,        //按键内存号
        BRIGHT = 4,             //无线亮度
        LIGHT_MODE = 5,         //轻薄模式
        MC_BRIGHT = 6,          //电竞亮度
        MC_IS_SYNC = 7,         //电竞是否同步
        MULTIPLEX_CONFIG = 8,   //复合配置（bit开关）
        KEY_DELAY = 9,          //按键延迟
        /// <summary>
        /// ME_ARGB_SPEED and ME_SPREAD_SPEED take two positions each (10–11 and 12–13), matching
        /// DevCfg's ushort fields. Every other setting here takes one position.
        /// </summary>
        ME_ARGB_SPEED = 10,     //全彩流光速度
        ME_SPREAD_SPEED = 12,   //全彩扩散速度
        MT_BREATH_SPEED = 14,   //屏幕呼吸速度
        MT_GRADIENT_SPEED = 15, //屏幕渐变速度
        MULTIPLEX_CONFIG2 = 16,   //复合配置（bit开关）
        MULTIPLEX_CONFIG3 = 17,   //复合配置（bit开关）

        FN_MB_MODE = 18,      //FN模式
        FN_MC_MODE = 19,      //电竞FN模式
    }

    /// <summary>
    /// The serial number has positions 2 to 7, six in all, before the ROM version at 8.
    /// </summary>
    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM = 2,      //序列号
        DI_ROM_VER = 8,         //ROM版本
    }

    /// <summary>
    /// Field order matches DEV_INDEX from DEV_MODE at 2 to MULTIPLEX_CONFIG3 at 17. Eight bytes,
    /// two ushorts and four bytes make 16 bytes for those 16 positions. FN_MB_MODE and FN_MC_MODE
    /// at 18 and 19 have no field here.
    /// </summary>
    public struct DevCfg
    {
        public byte devPlexConfig;
        public byte keyMemNum;
        public byte bright;
        public byte light_mode;
        public byte circleBright;  //电竞
        public byte circleSync;
        public byte multiPlexConfig; //复合配置
        public byte keyDelay;
        public ushort meArgbSpeed;   //miEnter全彩流光速度
        public ushort meSpreadSpeed; //全彩扩散速度
        public byte mtBreathSpeed;   //miTop屏幕呼吸速度
        public byte mtGradientSpeed; //miTop屏幕渐变速度
        public byte multiPlexConfig2; //复合配置2
        public byte multiPlexConfig3; //复合配置3

    }

    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 2,
        FC_MB_ACTIVE = 3,
        FC_MB_MODE = 4,
        /// <summary>
        /// FC_EQ_STREAM_SPEED and FC_EQ_SPEC_SPEED take two positions each (5–6 and 7–8). After
        /// FC_EQ_SPEC_GAIN at 11, positions 12 to 16 carry no name.
        /// </summary>
        FC_EQ_STREAM_SPEED = 5,
        FC_EQ_SPEC_SPEED = 7,
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN = 10,
        FC_EQ_SPEC_GAIN = 11,

        FC_LIGHT_SYNC_ACTIVE = 17,

        FC_ROM_VERSION = 18,
    }

    /// <summary>
    /// Equals the 4 + 4 = 8 bytes of FullKeyProgStruct's crcValue and allStep, the same 8 as
    /// CBKP_OFFSET.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8,     //结构数据开始偏移（用于生成CRC）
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
        CLOSE = 0x1f,
    }

    /// <summary>
    /// Same layout as full_key_prog_t in the MOON65 namespace. default(FullKeyProgStruct) leaves
    /// key null.
    /// </summary>
    public struct FullKeyProgStruct
    {
        public uint crcValue;           //CRC值
        public uint allStep;            //总共步数

        public KeyStruct[,] key;
    }

    public struct G24_Config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public uint addr;
    }

    public enum G24_INDEX
    {
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令

        CHANNEL = 2,            //设置信道
    }

    /// <summary>
    /// Each value is a single bit (0x02, 0x04, 0x08, 0x10). The enum has no [Flags], so ToString on
    /// an OR of two of them prints a number.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08,
        FAST_INFO = 0x10,
    }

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

        LAYER_KEY_INIT = 0x0c,

        /// <summary>
        /// KEY_M1_INIT is 0x02 where MASTER_CMD.KEY is 0x03, and MB_INIT 0x06 differs from
        /// MASTER_CMD.MB 0x05. An INIT_CMD value therefore cannot be reused as a MASTER_CMD by a
        /// cast, though some codes such as 0x0c to 0x0f and the CRC codes do line up.
        /// </summary>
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

        MA_INIT = 0x0b,

        INIT_END = 0xfe,

        //(指令集初始化）IDE主控测试指令固定
        DRIVER_SLAVE_TEST = 0xee
    }

    public enum INIT_INDEX
    {
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令

        INIT_MODE = 2,          //初始化类型模式
        /// <summary>
        /// INIT_ALL_PACK_CNT and INIT_CUR_PACK_CNT take two positions each (3–4 and 5–6), and data
        /// begins at 8. This is the same 3, 5, 7 layout as SEQ_INDEX in the MOON65 namespace.
        /// </summary>
        INIT_ALL_PACK_CNT = 3,  //总共包数量
        INIT_CUR_PACK_CNT = 5,  //当前包数量
        INIT_LAST_PACK_SIZE = 7,//末包大小
        INIT_DATA = 8,       //数据
    }


    /// <summary>
    /// IsPlaying is read-only, and PropertyChanged comes from INotifyPropertyChanged. A bound view
    /// learns of a change only if the implementer raises PropertyChanged for IsPlaying.
    /// </summary>
    public interface ISoundPlayer : INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }

    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令

        KEY_LAYER = 2,          //键盘层
        KEY_LAYER1_ACTIVE = 3,
        LAYER_KEY_ROW = 4,
        LAYER_KEY_COL = 5,
    }

    /// <summary>
    /// Same numbers as key_mode_t in the MOON65 namespace, but a separate type.
    /// </summary>
    public enum KEY_MODE
    {
        MOD = 0,//常规模式
        PROG = 1,//编程模式
        MEDIA = 2,//媒体模式
    }

    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令

        KEY_CMD_TYPE = 2,
        KEY_MEM = 3,               //按键内存（0 - 125）
        /// <summary>
        /// KEY_ALL_STEP spans 4 and 5 before KEY_ROW at 6.
        /// </summary>
        KEY_ALL_STEP = 4,           //总步数
        KEY_ROW = 6,
        KEY_COL = 7,
        KEY_MODE = 8,
        KEY_TYPE = 9,
        DES_ROW = 10,               //行（索引号）
        DES_COL = 11,               //列（索引号）
        /// <summary>
        /// DES_MOUSE_BUTTON shares 10 with DES_ROW, and DES_MOUSE_X shares 11 with DES_COL. X and Y
        /// take two positions each, 11–12 and 13–14.
        /// </summary>
        DES_MOUSE_BUTTON = 10,      //鼠标按键
        DES_MOUSE_X = 11,           //鼠标X
        DES_MOUSE_Y = 13,           //鼠标Y
        DES_MOUSE_WHEEL = 15,       //鼠标滚轮
        MODE = 16,                  //模式（按下或者抬起）
        KEY_HOT_INTERVAL = 17,      //热键按键时间间隔

        //编程键
        KEY_STEP = 9,
        /// <summary>
        /// KEY_STEP and MEIDA_BYTE reuse position 9 from KEY_TYPE. The step count spans 9–10 before
        /// KEY_IS_ROLL at 11.
        /// </summary>
        KEY_IS_ROLL = 11,
        PROG_NULL = 12,
        KEY_ROLL_DELAY = 13,

        //媒体键
        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11,
        MEIDA_NULL = 12,
    }


    public enum KEY_TYPE
    {
        KEY = 0,
        MOUSE = 1,
    }

    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1f
    }

    public struct KeyStruct
    {
        public byte mode;           //按键模式
        public byte locked;         //锁定键
        public MediaKeyStruct media;  //媒体模式
        public ModeKeyStruct mod;     //常规模式
        public ProgKeyStruct prog;    //编程模式
    }

    /// <summary>
    /// Numbered 0 to 4 without gaps, unlike the sparse INIT_CMD codes.
    /// </summary>
    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0,
        MT_INIT_CMD = 1,
        ME_INIT_CMD = 2,
        MEC_SEQ_INIT_CMD = 3,
        EQ_INIT_CMD = 4,
    }

    public enum MASTER_CMD
    {
        /// <summary>
        /// The CRC codes skip 0xc4.
        /// </summary>
        KEY_M1_CRC = 0xc1,
        KEY_M2_CRC = 0xc2,
        CBK_CRC = 0xc3,
        ME_CRC = 0xc5,

        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,
        DEV = 0x02,

        KEY_LAYER = 0x0c,
        /// <summary>
        /// KEY to MC fill 0x03 to 0x0b in steps of one, and KEY_LAYER, CBK and CBK_SEQ continue at
        /// 0x0c to 0x0e although they are listed earlier.
        /// </summary>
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

        G24_SET = 0x0f,

        ASSOCIATE_CMD = 0xab,
        BAT = 0xb1,
        HOOK_OP = 0xe1,
        HOOK_ED = 0xe2,

        DRIVER_OP = 0xf1,
        DRIVER_ED = 0xf2,
        FN_OP = 0xf3,
        FN_ED = 0xf4,

        PLAY_NEXT = 0xf5,      //下一首
        PLAY_PREVIOUS = 0xf6,  //上一首
        PLAY_PAUSE = 0xf7,     //暂停

        SAVE_END = 0xfe,          //保存完成

        FACTORY_RESET = 0xcc,   //恢复出厂
        IAP_MODE = 0xdd,   //IAP升级
    }

    public enum MA_INDEX
    {
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令

        MODE = 2,               //模式
        /// <summary>
        /// SPEED1 and SPEED2 take two positions each (3–4 and 5–6) before IS_CUSTOM_RGB at 7.
        /// </summary>
        SPEED1 = 3,             //雷达扫描模式下是扫描速度
        SPEED2 = 5,            //雷达扫描模式下是激光速度或水波中心移动频率
        IS_CUSTOM_RGB = 7,      //是否自定义RGB
        R = 8,                  //自定义的R 
        G = 9,                  //自定义的G 
        B = 10,                 //自定义的B    
    }

    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// Starts at 1, so default(MA_MODE_CMD) holds 0, which matches no name.
    /// </summary>
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,     //水波
        LASER = 2,      //雷达扫描        
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }
}
