/*
 * Fixes the M96F protocol as numbers and layouts. It covers packet byte positions for device
 * configuration, key and combo-key programming, initialisation transfers and info replies, plus
 * command codes and record structs. The index enums start with PACK_HEAD at 0 and MASTER at 1.
 * Several of them overlay different fields on the same bytes, picked by a mode byte: KEY_MODE at 8
 * decides whether bytes from 9 are read as MOD, PROG or MEDIA data. The offset enums give the
 * header size that precedes each record's key array.
 */
namespace RenraDex.Keyboard.M96F
{
    #region 协议定义
    public enum HEAD_CMD
    {
        /// <summary>
        /// Each code is a single distinct bit.
        /// </summary>
        FAST_CONN = 0x02,               //快速设置
        HAND = 0x04,                    //主从连接
        MASTER_PROC = 0x08,             //主机流程执行
        FAST_INFO = 0x10,               //快速状态
    }

    /// <summary>
    /// 按键层数据定义
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD = 0,                      //帧类型
        MASTER = 1,                         //控制类型
        /// <summary>
        /// From 2 to 17 the fields follow DevCfg in order, so a field sits at 2 plus its struct
        /// offset. For example, meArgbSpeed at offset 8 lands on ME_ARGB_SPEED = 10.
        /// </summary>
        DEV_MODE = 2,                       //设备类型
        KEY_MEM_NUM = 3,                    //按键编程组别
        BRIGHT = 4,                         //亮度 
        LIGHT_MODE=5,                       //灯光模式码
        MC_BRIGHT=6,                        //键帽灯亮度
        MC_IS_SYNC=7,                       //键帽灯开关
        MULTIPLEX_CONFIG=8,                 //介绍使用。每个​按键灯光​的属性
        KEY_DELAY = 9,                      //键位延时
        ME_ARGB_SPEED = 10,                 //ME_ARGB流光速度
        ME_SPREAD_SPEED = 12,               //ME_扩散水波速度
        MT_BREATH_SPEED = 14,               //MT_呼吸速度
        MT_GRADIENT_SPEED = 15,             //MT_渐变速度
        MULTIPLEX_CONFIG2=16,               // 额外灯效开关
        MULTIPLEX_CONFIG3=17,               // 额外扩展开关 次层模式开关
        /// <summary>
        /// Bytes 18 and 19 lie past DevCfg's 16 bytes and have no field there.
        /// </summary>
        FN_MB_MODE = 18,                    // 次层模式
        FN_MC_MODE = 19,                    // fn键次层直接显示的灯效模式
    }


    /// <summary>
    /// 数据结构地址偏移量
    /// </summary>
    public enum FKP_OFFSET
    {
        /// <summary>
        /// 8 equals FullKeyProgStruct's header ahead of its key array: crcValue 4 + allStep 4.
        /// </summary>
        INIT_STRUCT_OFFSET = 8,
    }

    /// <summary>
    /// 设备信息数据定义
    /// </summary>
    public enum DEV_INFO_CMD_INDEX
    {
        /// <summary>
        /// The serial number occupies bytes 2–7, ahead of the ROM version at 8.
        /// </summary>
        DI_SERIAL_NUM = 2,
        DI_ROM_VER = 8,
    }

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2,
    }

    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 2,                    //设备模式 0:工具模式 1:恢复设备模式 2:开机灯光模式 ·
        FC_MB_ACTIVE = 3,                   //混合次性灯光模式开关 0x01开启次层灯效 0x03关闭灯效
        FC_MB_MODE = 4,                     //混合次性灯光模式 0x01双轨 0x02线型
        FC_EQ_STREAM_SPEED = 5,             //声音灯流光速度 2byte
        FC_EQ_SPEC_SPEED = 7,               //声音灯特效速度 2byte
        FC_EQ_SPEC_COUNT = 9,               //声音灯开启特效总数
        FC_EQ_MAIN_GAIN = 10,               //声音灯通道主频率增益
        /// <summary>
        /// Bytes 11–16 hold six effect gains before FC_LIGHT_SYNC_ACTIVE at 17, matching MB_Eq's
        /// six spec_gain fields.
        /// </summary>
        FC_EQ_SPEC_GAIN = 11,               //声音灯通道特效频率增益
        FC_LIGHT_SYNC_ACTIVE = 17,          //8项图标灯光同步开关
        FC_ROM_VERSION = 18,                // ROM版本号，2个字节
    }

    public enum ASSOCIATE_CMD_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        IS_FORCE_SET = 2,
        ASSOCIATE_MODE = 3,
    }

    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID = 0x11,
        LAG_TEST = 0x12,
        CLOSE = 0x1F,
    }

    public enum CBKP_OFFSET
    {
        /// <summary>
        /// 8 matches CBKProgStruct's header: crc_value 4 + allStep 2 + nullA 1 + key_cnt 1.
        /// </summary>
        INIT_STRUCT_OFFSET = 8,
    }

    public struct CBKProgStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;
        /// <summary>
        /// Null until allocated. key_cnt is a byte, so it counts at most 255 entries.
        /// </summary>
        public CBKStructR6[] key;
    }

    public struct CBKProgStruct111
    {
        public uint crc_value;
        public ushort allStep;
        /// <summary>
        /// The same 8-byte header as CBKProgStruct, with is_enabled in place of nullA and no key
        /// array.
        /// </summary>
        public byte is_enabled;
        public byte key_cnt;
    }

    public struct CBKStructR6
    {
        public byte is_actived;
        public byte mode;
        public MediaKeyStruct media;
        /// <summary>
        /// Six 32-bit values, one per key row 0–5.
        /// </summary>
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
        CLEAR = 0x18,
        NEXT = 0x19,
        MOD = 0x1A,
        PROG = 0x1B,
        MEDIA = 0x1C,
        SELECTOR_RETURN = 0x1D,
        CLOSE = 0x1F,
    }

    public enum CBK_CFG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        CMD = 2,
        ALL_STEP = 3,
        CNT = 5,
        NUM = 6,
        ACTIVED = 7,
        /// <summary>
        /// TRIG and MODE share byte 8. From 9 on, the mod, prog and media offsets are identical to
        /// KEY_PROG_INDEX, so the same overlay applies.
        /// </summary>
        TRIG = 8,
        MODE = 8,
        MOD_TYPE = 9,
        MOD_DES_ROW = 10,
        MOD_DES_COL = 11,
        MOD_DES_MOUSE_BUTTON = 10,
        MOD_DES_MOUSE_X = 11,
        MOD_DES_MOUSE_Y = 13,
        MOD_DES_MOUSE_WHEEL = 15,
        MOD_MODE = 16,
        MOD_HOT_INTERVAL = 17,
        PROG_STEP = 9,
        PROG_IS_ROLL = 11,
        KEY_IS_COMBO_MODE = 12,
        PROG_ROLL_DELAY = 13,
        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11,
    }

    public enum CBK_CMD
    {
        CBK_TRIG1_SET = 1,
        CBK_TRIG2_SET = 2,
        CBK_SET = 3,
        CBK_REMOVE = 4,
        CBK_IMPORT = 5,
        CBK_IMPORT_START = 6,
        CBK_IMPORT_GET = 7,
        CBK_CLEAR = 8,
    }

    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3,
    }

    public enum ComboKeyProgPageCmd
    {
        OPEN = 0x10,
        ADD = 0x11,
        DEL = 0x12,
        SAVE = 0x14,
        CLEAR = 0x15,
        CHANGE = 0x16,
        SELECTOR_OPEN = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
        IMPORT = 0x20,
        EXPORT = 0x21,
    }

    public struct DevCfg
    {
        /// <summary>
        /// 16 bytes, mirroring DEV_INDEX from DEV_MODE (2) to MULTIPLEX_CONFIG3 (17).
        /// </summary>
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
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    }

    public struct G24_Config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        /// <summary>
        /// 8 bytes: three spacers, the channel, then a 32-bit addr. Only the channel has a packet
        /// index (G24_INDEX.CHANNEL = 2).
        /// </summary>
        public byte channel;
        public uint addr;
    }

    public enum G24_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        CHANNEL = 2,
    }

    public enum INIT_CMD
    {
        /// <summary>
        /// The values are listed out of numeric order. The CRC init codes use 0xC1–0xC5, with 0xC4
        /// unassigned.
        /// </summary>
        KEY_M1_CRC_INIT = 0xC1,
        KEY_M2_CRC_INIT = 0xC2,
        CBK_M1_CRC_INIT = 0xC3,
        ME_CRC_INIT = 0xC5,
        INIT_START = 0x00,
        INFO_INIT = 0xF0,
        G24_INIT = 0x0F,
        DEV_INIT = 0x01,
        LIGHT_INIT = 0x10,
        LAYER_KEY_INIT = 0x0C,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT = 0x03,
        KEY_M2_INIT = 0x04,
        KEY_M2_SEQ_INIT = 0x05,
        CBK_M1_INIT = 0x0D,
        CBK_M1_SEQ_INIT = 0x0E,
        MB_INIT = 0x06,
        MT_INIT = 0x07,
        ME_INIT = 0x08,
        ME_SEQ_INIT = 0x0A,
        MC_INIT = 0x09,
        MA_INIT = 0x0B,
        INIT_END = 0xFE,
        DRIVER_SLAVE_TEST = 0xEE,
    }

    public enum INIT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        INIT_MODE = 2,
        /// <summary>
        /// The pack total (3–4) and current pack (5–6) are two bytes each. The last pack's size is
        /// one byte at 7, and the payload starts at 8.
        /// </summary>
        INIT_ALL_PACK_CNT = 3,
        INIT_CUR_PACK_CNT = 5,
        INIT_LAST_PACK_SIZE = 7,
        INIT_DATA = 8,
    }

    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_LAYER = 2,
        KEY_LAYER1_ACTIVE = 3,
        LAYER_KEY_ROW = 4,
        LAYER_KEY_COL = 5,
    }

    public enum KEY_MODE
    {
        /// <summary>
        /// Selects which KeyStruct sub-record applies, and so how KEY_PROG_INDEX reads bytes from
        /// 9.
        /// </summary>
        MOD = 0,
        PROG = 1,
        MEDIA = 2,
    }

    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_CMD_TYPE = 2,
        KEY_MEM = 3,
        KEY_ALL_STEP = 4,
        KEY_ROW = 6,
        KEY_COL = 7,
        KEY_MODE = 8,
        /// <summary>
        /// For MOD, byte 9 holds a KEY_TYPE. KEY uses DES_ROW and DES_COL at 10–11, while MOUSE
        /// uses the button, 16-bit X and Y, and the wheel at 10–15.
        /// </summary>
        KEY_TYPE = 9,
        DES_ROW = 10,
        DES_COL = 11,
        DES_MOUSE_BUTTON = 10,
        DES_MOUSE_X = 11,
        DES_MOUSE_Y = 13,
        DES_MOUSE_WHEEL = 15,
        MODE = 16,
        KEY_HOT_INTERVAL = 17,
        /// <summary>
        /// For PROG, ProgKeyStruct's leading fields follow in order: step 9–10, isRoll 11,
        /// isComboMode 12, rollDelay 13–14.
        /// </summary>
        KEY_STEP = 9,
        KEY_IS_ROLL = 11,
        KEY_IS_COMBO_MODE = 12,
        KEY_ROLL_DELAY = 13,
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
        CLOSE = 0x1F,
    }

    /// <summary>
    /// 按键编程数据结构 (the fixed fields of a key's macro, as the sibling M75F holds them)
    /// </summary>
    public struct ProgKeyStruct
    {
        public ushort step;                 //每个按键流程设置的总步数
        public byte isRoll;                 //是否循环执行
        public byte isComboMode;            //是否组合键执行
        public ushort rollDelay;            //循环执行延时
        /// <summary>
        /// With these spacers and the six private words the record is 32 bytes. Only its first six
        /// bytes have offsets in KEY_PROG_INDEX.
        /// </summary>
        public byte nullB;
        public byte nullC;
        private uint _data0;
        private uint _data1;
        private uint _data2;
        private uint _data3;
        private uint _data4;
        private uint _data5;
    }

    public struct KeyStruct
    {
        /// <summary>
        /// Holds a KEY_MODE value. All three sub-records are stored whichever mode is chosen.
        /// </summary>
        public byte mode;
        public byte locked;
        public MediaKeyStruct media;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    public enum LIGHT_CFG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        BAOHE_R = 2,
        BAOHE_G = 3,
        BAOHE_B = 4,
    }
    #endregion
}
