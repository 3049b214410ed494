/*
 * Gives packet offsets, command codes and packed record layouts for a second keyboard protocol. It
 * covers device settings, init transfers, key and combo-key programming, the G24 channel,
 * indicators and lighting. Index enums name byte positions, with PACK_HEAD at 0 and MASTER at 1 in
 * most. MASTER_CMD and INIT_CMD list the codes. The Sequential Pack = 1 structs often line up with
 * the index positions at a fixed shift. Several MB types repeat the U87 declarations value for
 * value in this namespace.
 */
using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    public enum ASSOCIATE_CMD_INDEX : int
    {

        PACK_HEAD = 0x00,

        MASTER = 0x01,

        IS_FORCE_SET = 0x02,    //绑定模式下强制更新标志，立刻应用模式，关闭其他所有附属模式           

        ASSOCIATE_MODE = 0x03   //绑定模式应用模式，
    }

    public enum AboutPageCmd : int
    {
        OPEN = 0x10,

        COPY_ID = 0x11,

        LAG_TEST = 0x12,

        CLOSE = 0x1F,
    }

    public enum BAT_CMD_INDEX : int
    {

        BAT_LEVEL = 2,
    }

    /// <summary>
    /// CBK_OFFSET and FKP_OFFSET both resolve to INIT_INDEX.INIT_DATA (0x08), the first byte after
    /// the init header. Changing INIT_DATA moves both.
    /// </summary>
    public enum CBKP_OFFSET : int
    {
        INIT_STRUCT_OFFSET = (int)INIT_INDEX.INIT_DATA,
    }

    /// <summary>
    /// The first eight bytes (crc_value, allStep, a spare byte, key_cnt) match the size of
    /// CBKProgStruct111, which calls the third byte is_enabled. The key array carries no MarshalAs
    /// size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CBKProgStruct
    {
        public uint crc_value;

        public ushort allStep;

        public byte nullA;

        public byte key_cnt;

        public CBKStructR6[] key;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CBKProgStruct111
    {
        public uint crc_value;

        public ushort allStep;

        public byte is_enabled;

        public byte key_cnt;
    }

    /// <summary>
    /// 72 bytes if MediaKeyStruct, ModeKeyStruct and ProgKeyStruct have the U87 layouts: 2 + 2 +
    /// six UInt32 (24) + 12 + 32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CBKStructR6
    {
        public byte is_actived;

        public byte mode;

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

    /// <summary>
    /// SELECTOR_RETURN is 0x1D here, the value other page enums use for SUB_CLOSE.
    /// </summary>
    public enum CBKTrigPageCmd : int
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

    /// <summary>
    /// From 0x09, three layouts share the same bytes: MOD_*, PROG_* (step 0x09–0x0A, roll flag,
    /// combo flag, roll delay) and MEIDA_*. TRIG and MODE both name 0x08. MOD_DES_ROW shares 0x0a
    /// with MOD_DES_MOUSE_BUTTON, and MOD_DES_COL shares 0x0b with MOD_DES_MOUSE_X. Each byte is
    /// therefore read one way per packet.
    /// </summary>
    public enum CBK_CFG_INDEX : int
    {

        PACK_HEAD = 0x00,

        MASTER = 0x01,

        CMD = 0x02,

        ALL_STEP = 0x03,

        CNT = 0x05,
        NUM = 0x06,

        // 第一个宏按键
        ACTIVED = 0x07,
        TRIG = 0x08,

        MODE = 0x08,

        MOD_TYPE = 0x09,
        MOD_DES_ROW = 0x0a,
        MOD_DES_COL = 0x0b,

        MOD_DES_MOUSE_BUTTON = 10,
        MOD_DES_MOUSE_X = 11,
        MOD_DES_MOUSE_Y = 13,
        MOD_DES_MOUSE_WHEEL = 15,
        MOD_MODE = 0x10,
        MOD_HOT_INTERVAL = 0x11,

        PROG_STEP = 0x09,

        PROG_IS_ROLL = 0x0B,

        KEY_IS_COMBO_MODE = 0x0C,

        PROG_ROLL_DELAY = 0x0D,

        MEIDA_BYTE = 0x09,

        MEIDA_DATA = 0x0A,

        MEIDA_UP_CLEAR = 0x0B,
    }

    public enum CBK_CMD : int
    {
        // 设置触发键 1
        CBK_TRIG1_SET = 0x01,
        // 设置触发键 2
        CBK_TRIG2_SET = 0x02,

        // 触发设置
        CBK_SET = 0x03,

        // 触发删除
        CBK_REMOVE = 0x04,

        CBK_IMPORT = 0x05,

        CBK_IMPORT_START = 0x06,
        CBK_IMPORT_GET = 0x07,

        // 宏清理
        CBK_CLEAR = 0x08
    }

    public enum CRC_INDEX : int
    {
        CRC_LAYER = 0x02,
        CRC_VALUE = 0x03,
    }

    /// <summary>
    /// IMPORT and EXPORT sit above CLOSE at 0x20 and 0x21. FullKeyProgPageCmd puts them at 0x18 and
    /// 0x19.
    /// </summary>
    public enum ComboKeyProgPageCmd : int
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

    /// <summary>
    /// Offsets 0x02–0x11 follow DevCfg field for field at DevCfg offset + 2. For example,
    /// devPlexConfig at 0 → 0x02, meArgbSpeed at 8 → 0x0A, and multiPlexConfig3 at 15 → 0x11.
    /// FN_MB_MODE and FN_MC_MODE lie past the 16-byte DevCfg.
    /// </summary>
    public enum DEV_INDEX : int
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

        ME_ARGB_SPEED = 0x0A, // 流光速度
        ME_SPREAD_SPEED = 0x0C,// ripple 播放速度

        MT_BREATH_SPEED = 0x0E,
        MT_GRADIENT_SPEED = 0x0F,

        MULTIPLEX_CONFIG2 = 0x10,
        MULTIPLEX_CONFIG3 = 0x11,

        FN_MB_MODE = 0x12,
        FN_MC_MODE = 0x13
    }

    public enum DEV_INFO_CMD_INDEX : int
    {

        DI_SERIAL_NUM = 0x02,   // 8 byte

        DI_ROM_VER = 0x08   // 8 byte
    }

    /// <summary>
    /// Packed to 16 bytes. The two ME speeds are UInt16 and every other field is one byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DevCfg
    {

        public byte devPlexConfig;

        public byte keyMemNum;

        /*全局灯效亮度 25 50 75 100 level
         */
        public byte bright;

        /* 灯效模式
          包括
            MT操作
            ME操作
            MC操作  同步模式下无效
            MB操作  同步模式下无效
        */
        public byte light_mode;

        // Main Circle 
        public byte circleBright;

        public byte circleSync;

        public byte multiPlexConfig;

        public byte keyDelay;

        // me灯效
        public UInt16 meArgbSpeed; // 流光速度 单位ms
        public UInt16 meSpreadSpeed;// ripple 播放速度 单位ms

        // mt灯效
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;

        public byte multiPlexConfig2;

        public byte multiPlexConfig3;
    }

    /// <summary>
    /// Offsets 0x03–0x10 line up with an MB_Eq record placed at byte 3. mode → 0x03, buttomMode →
    /// 0x04, stream_speed → 0x05–0x06, spec_speed → 0x07–0x08, spec_count → 0x09, main_gain → 0x0A,
    /// and the six gains → 0x0B–0x10. Those 14 bytes end just before FC_LIGHT_SYNC_ACTIVE.
    /// </summary>
    public enum FAST_CONN_CMD_INDEX : int
    {
        /*
         * off开关机关闭原有模式
         * on开关机保持灯效模式
         */
        FC_DEV_MODE = 0x02,


        // eq 底层模式 软件层
        FC_MB_ACTIVE = 0x03,//是否开启eq模式 off等关闭频谱 on正常频谱 高电平优先
        FC_MB_MODE = 0x04,//0正常模式 1平稳模式
        FC_EQ_STREAM_SPEED = 0x05,//2byte, UInt16
        FC_EQ_SPEC_SPEED = 0x07,//2byte, UInt16
        FC_EQ_SPEC_COUNT = 0x09,
        FC_EQ_MAIN_GAIN = 0x0A,
        FC_EQ_SPEC_GAIN = 0x0B, // count:6

        // 是否灯光同步
        FC_LIGHT_SYNC_ACTIVE = 0x11,

        FC_ROM_VERSION = 0x12
    }

    public enum FKP_OFFSET : int
    {
        INIT_STRUCT_OFFSET = (int)INIT_INDEX.INIT_DATA,
    }

    public enum FullKeyProgPageCmd : int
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

    /// <summary>
    /// allStep is a uint here but a ushort in CBKProgStruct, and the key array has no MarshalAs
    /// size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FullKeyProgStruct
    {

        public uint crcValue;

        public uint allStep;

        public KeyStruct[,] key;
    }
    /// <summary>
    /// Packed to 8 bytes: three spare bytes, channel at offset 3, then addr at 4–7. G24_INDEX puts
    /// CHANNEL at packet byte 0x02, so the +2 shift used by DevCfg does not apply here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct G24_Config
    {

        public byte nullA;
        public byte nullB;
        public byte nullC;
        /*
        0x01 低频点 2475M
        0x02 中频点 2476
        0x03 中频点 2477
        0x04 高频点 2478
        0x05 高频点 2479
        0x06 高频点 2480
        */
        public byte channel;

        public uint addr;
    }

    public enum G24_INDEX : int
    {

        PACK_HEAD = 0x00,

        MASTER = 0x01,


        /*
        0x01 低频点 2475M
        0x02 中频点 2476
        0x03 中频点 2477
        0x04 高频点 2478 
        0x05 高频点 2479 
        0x06 高频点 2480 
        */
        CHANNEL = 0x02
    }

    /// <summary>
    /// Each value is a distinct single bit.
    /// </summary>
    public enum HEAD_CMD : int
    {

        FAST_CONN = 0x02,

        // 用于产测和握手
        HAND = 0x04,

        // MASTER_PROC 主操作
        MASTER_PROC = 0x08,

        FAST_INFO = 0x10,
    }

    public enum INDICATOR_INDEX : int
    {
        PACK_HEAD = 0x00,

        MASTER = 0x01,

        /*
        线性排列
         */
        INDEX = 0x02,

        ACTIVE = 0x03,
        MODE = 0x04,
        A = 0x05,
        R = 0x06,
        G = 0x07,
        B = 0x08
    }

    /// <summary>
    /// Some codes equal the MASTER_CMD code of the same name: 0xC1–0xC5, 0x0A, 0x0C–0x0F, 0x10 and
    /// 0x11. Others differ; KEY_M1_INIT is 0x02 while MASTER_CMD.KEY is 0x03, and MB_INIT is 0x06
    /// while MB is 0x05. Do not cast between the two enums.
    /// </summary>
    public enum INIT_CMD : int
    {

        KEY_M1_CRC_INIT = 0xC1,
        KEY_M2_CRC_INIT = 0xC2,
        CBK_M1_CRC_INIT = 0xC3,
        ME_CRC_INIT = 0xC5,


        INIT_START = 0x00,

        // 刷新time stamp
        INFO_INIT = 0xF0,

        G24_INIT = 0x0F,
        DEV_INIT = 0x01,
        LIGHT_INIT = 0x10,


        // 2: index 3 := all_pack_cnt | 5 := cur_pack_cnt | 7 := last_pack_size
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

        INDICATOR_INIT = 0x11,

        INIT_END = 0xFE,

        DRIVER_SLAVE_TEST = 0xEE,
    }

    /// <summary>
    /// The pack counts take two bytes each (0x03–0x04 and 0x05–0x06) and the last pack size takes
    /// one byte. Payload starts at 0x08, the same header shape as U87's SEQ_INDEX.
    /// </summary>
    public enum INIT_INDEX : int
    {

        PACK_HEAD = 0x00,

        MASTER = 0x01,

        INIT_MODE = 0x02,
        INIT_ALL_PACK_CNT = 0x03,
        INIT_CUR_PACK_CNT = 0x05,
        INIT_LAST_PACK_SIZE = 0x07,

        INIT_DATA = 0x08,
    }

    public enum KEY_LAYER_CONFIG_INDEX : int
    {

        PACK_HEAD = 0x00,

        MASTER = 0x01,

        KEY_LAYER = 0x02,

        KEY_LAYER1_ACTIVE = 0x03,

        LAYER_KEY_ROW = 0x04,
        LAYER_KEY_COL = 0x05,
    }

    public enum KEY_MODE : int
    {
        MOD = 0x00,

        PROG = 0x01,

        MEDIA = 0x02,
    }

    /// <summary>
    /// From 0x08 these offsets equal those in CBK_CFG_INDEX. KEY_STEP (0x09–0x0A), KEY_IS_ROLL,
    /// KEY_IS_COMBO_MODE and KEY_ROLL_DELAY (0x0D) follow ProgKeyStruct's 2 + 1 + 1 + 2 order.
    /// </summary>
    public enum KEY_PROG_INDEX : int
    {
        // 包体头0x11 0x35
        PACK_HEAD = 0x00,

        MASTER = 0x01,

        KEY_CMD_TYPE = 0x02,

        KEY_MEM = 0x03,

        KEY_ALL_STEP = 0x04,

        //键盘高
        KEY_ROW = 0x06,

        //键盘宽
        KEY_COL = 0x07,

        KEY_MODE = 0x08,

        KEY_TYPE = 0x09,
        // 描述目标行
        DES_ROW = 0x0a,
        //10 11
        DES_COL = 0x0b,

        //des_mouse 左键或者右键
        DES_MOUSE_BUTTON = 0x0a,//10
        //des_mouse 鼠标的+-操作
        DES_MOUSE_X = 0x0b,//11
        //des_mouse 鼠标的+-操作
        DES_MOUSE_Y = 0x0d,//13
        //des_mouse 鼠标的滚轮操作
        DES_MOUSE_WHEEL = 0x0f,//15

        //以下是当前步奏的模式
        MODE = 0x10,
        //延迟
        KEY_HOT_INTERVAL = 0x11,


        KEY_STEP = 0x09,


        //是否允许按键重复输出
        KEY_IS_ROLL = 0x0b,
        //是否连同按键
        KEY_IS_COMBO_MODE = 0x0c,

        //下面操作循环
        KEY_ROLL_DELAY = 0x0D,

        //多媒体index
        MEIDA_BYTE = 0x09,
        //多媒体data
        MEIDA_DATA = 0x0a,
        MEIDA_UP_CLEAR = 0x0b,
        MEIDA_NULL = 0x0c,
    }

    public enum KEY_TYPE : int
    {

        KEY = 0x00,

        MOUSE = 0x01
    }

    // 只响应键盘布局按键，比如鼠标滚轮，喇叭这些 不需要指示灯
    public enum KeyLayerPageCmd : int
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,
    }

    /// <summary>
    /// 48 bytes if the nested types have the U87 layouts: 1 + 1 + 2 + 12 + 32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KeyStruct
    {

        public byte mode;

        public byte locked;

        public MediaKeyStruct media;


        public ModeKeyStruct mod;


        public ProgKeyStruct prog;
    }

    /// <summary>
    /// BAOHE_R through BAOHE_B are LightCfg's first three bytes at a +2 shift.
    /// </summary>
    public enum LIGHT_CFG_INDEX : int
    {

        PACK_HEAD = 0x00,

        MASTER = 0x01,

        BAOHE_R = 0x02,
        BAOHE_G = 0x03,
        BAOHE_B = 0x04
    }

    public enum LIGHT_INIT_CMD : int
    {
        MB_INIT_CMD = 0x00,
        MT_INIT_CMD = 0x01,
        ME_INIT_CMD = 0x02,
        MEC_SEQ_INIT_CMD = 0x03,
        EQ_INIT_CMD = 0x04
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LightCfg
    {

        public byte baohe_r;
        public byte baohe_g;
        public byte baohe_b;
        public byte nullA;
    }


    /*
     * MASTER_PROC 参数
     */
    public enum MASTER_CMD : int
    {
        /// <summary>
        /// Codes are unique within this enum. HOOK, DRIVER and FN come as *_OP / *_ED pairs one
        /// apart, and the CRC codes skip 0xC4.
        /// </summary>
        KEY_M1_CRC = 0xC1,
        KEY_M2_CRC = 0xC2,
        CBK_CRC = 0xC3,
        ME_CRC = 0xC5,

        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,

        // 新版本兼容命令
        DEV = 0x02,

        // 背盒灯效配置
        LIGHT_CFG = 0x10,

        // U114 编写键盘布局
        KEY_LAYER = 0x0C,

        // 编程操作
        KEY = 0x03,
        KEY_SEQ = 0x04,

        CBK = 0x0D,
        CBK_SEQ = 0x0E,

        MB = 0x05,
        MB_EQ = 0x06,

        MA = 0x07,

        MT = 0x08,

        ME = 0x09,
        ME_SEQ = 0x0A,

        MC = 0x0B,

        G24_SET = 0x0F,

        INDICATOR = 0x11,

        ASSOCIATE_CMD = 0xAB,

        // 电量
        BAT = 0xB1,

        HOOK_OP = 0xE1,
        HOOK_ED = 0xE2,

        DRIVER_OP = 0xF1,
        DRIVER_ED = 0xF2,

        FN_OP = 0xF3,
        FN_ED = 0xF4,

        // 音乐控制功能
        PLAY_NEXT = 0xF5,
        PLAY_PREVIOUS = 0xF6,
        PLAY_PAUSE = 0xF7,

        SAVE_END = 0xFE,
        FACTORY_RESET = 0xCC,

        IAP_MODE = 0xDD,

        LAG_TEST = 0xDE
    }

    /// <summary>
    /// SPEED1 and SPEED2 each span two bytes, before IS_CUSTOM_RGB at 0x07 and the colour at
    /// 0x08–0x0A.
    /// </summary>
    public enum MA_INDEX : int
    {
        PACK_HEAD = 0x00,


        MASTER = 0x01,

        /*
          0x01  ripple    波纹
          0x02  laser     激光
         */
        MODE = 0x02,

        /*
          当灯效模式是 波纹 与 激光
          0xss     speed1   设置灯效
          0xss     speed2   设置扫描效果
         */
        SPEED1 = 0x03,

        SPEED2 = 0x05,

        /*
          当灯效模式是 波纹 激光
          0x01     isCustomRGB 使用自定义颜色 需要设置RGB

         */
        IS_CUSTOM_RGB = 0x07,

        R = 0x08,
        G = 0x09,
        B = 0x0A,
    }

    // 辅助灯效

    public enum MA_LaserPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MA_MODE_CMD : int
    {
        RIPPLE = 0x01,
        LASER = 0x02,
    }

    public enum MA_RipplePageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MB_Associate
    {

        public byte mode;//0x00   close  0x01   musix  0x02   auto

        byte nullA, nullB, nullC;
    }

    public enum MB_AssociateAddPageCmd : int
    {
        OPEN = 0x10,

        SELECT_FILE = 0x12,

        CANCEL = 0x13,

        CLOSE = 0x1F,
    }

    public enum MB_AssociatePageCmd : int
    {
        OPEN = 0x10,

        ADD = 0x11,

        APPLAY = 0x12,

        DELETE = 0x14,
        CLEAR = 0x15,
        MOVE_UP = 0x16,
        MOVE_DOWN = 0x17,

        SELECTOR_OPEN = 0x1B,
        SELECTOR_RETURN = 0x1C,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    public enum MB_BlinkPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Like U87's MB_Breath, this struct has no StructLayout attribute. It is still 8 bytes with
    /// speed1 at the aligned offset 6.
    /// </summary>
    public struct MB_Breath
    {

        public byte dir;

        public byte nullA;

        public byte isCustomRGB;

        public byte r, g, b;

        public UInt16 speed1;
    }

    public enum MB_BreathPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_BumpPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_CrossPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_DonutPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// 14 bytes, the layout that FAST_CONN_CMD_INDEX's FC_EQ_* offsets follow.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MB_Eq
    {

        public byte mode;

        public byte buttomMode;

        public UInt16 stream_speed;

        public UInt16 spec_speed;

        public byte spec_count;

        public SByte main_gain;

        public SByte spec_gain1;

        public SByte spec_gain2;

        public SByte spec_gain3;

        public SByte spec_gain4;

        public SByte spec_gain5;

        public SByte spec_gain6;
    }
}
