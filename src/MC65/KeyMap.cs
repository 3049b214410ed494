namespace RenraDex.Keyboard.MC65
{
    /// <summary>
    /// MC65 master command codes. Most members share their values with the M96F table. This table
    /// adds the picture commands 0x12..0x19 and PIC_CRC 0xC6, and moves LIGHT_CFG to 0x11.
    /// </summary>
    public enum MASTER_CMD : int
    {
        PIC_CFG = 0x12,        //图片配置
        FRAME_START = 0x13,    //图片帧开始
        FRAME_DATA = 0x14,     //图片帧数据
        FRAME_SAVE = 0x15,     //图片帧保存
        FRAME_END = 0x16,      //图片帧结束
        PIC_DEL = 0x17,        //图片删除
        PIC_CNT = 0x18,        //图片个数
        FRAME_LIST = 0x19,     //图片列表 

        KEY_M1_CRC = 0xc1,     //M1 按键CRC
        KEY_M2_CRC = 0xc2,     //M2 按键CRC
        CBK_CRC = 0xc3,        //一键功能CRC
        ME_CRC = 0xc5,         //单键特效CRC
        /// <summary>
        /// PIC_CRC follows the CRC range and equals INIT_CMD.PIC_CRC_INIT.
        /// </summary>
        PIC_CRC = 0xc6,        //图片CRC
        
        //游戏管家下载数据
        DRIVER_INIT = 0,                //初始化驱动数据
        SLAVE_INIT = 1,                 //初始化从机数据

        DEV = 2,                        //硬件设备参数
        LIGHT_CFG = 0x11,                 //光效配置

        KEY_LAYER = 12,                  //组合按键
        KEY = 3,                        //按键功能
        KEY_SEQ = 4,                    //按键序列
        CBK = 13,                       //一键功能
        CBK_SEQ = 14,                   //一键序列
        MB = 5,                         //光效模式－正面
        MB_EQ = 6,                      //光效模式－正面－EQ
        MA = 7,                         //光效模式－中间
        MT = 8,                         //光效模式－键盘顶部 
        ME = 9,                        //光效模式－单点光效
        ME_SEQ = 0x0A,                     //光效模式－单点光效－序列数据
        MC = 0x0B,                        //光效模式－底部光效

        //无线电收发

        G24_SET = 0xF,                 // G24设置

        /// <summary>
        /// 171 is 0xAB, the same code as in the M96F table.
        /// </summary>
        ASSOCIATE_CMD = 171,            //联动光效下载命令
        BAT = 0xb1,                    //查询电池信息
        HOOK_OP = 0xE1,                //钩子开启
        HOOK_ED = 0xE2,                //钩子关闭
        DRIVER_OP = 0xF1,              //游戏管家下载开始     
        DRIVER_ED = 0xF2,              //游戏管家下载结束
        FN_OP = 0xF3,                    //写FN功能
        FN_ED = 0xF4,                    //写FN功能
        PLAY_NEXT = 0xF5,              //play next
        PLAY_PREVIOUS = 0xF6,          //play previous
        PLAY_PAUSE = 0xF7,             //play pause
        SAVE_END = 0xFE,                //键盘存储完毕

        FACTORY_RESET = 0xCC,  //恢复出厂设置
        IAP_MODE = 0xDD,       //进入烧写模式
        LAG_TEST = 0xde,   //延时测试
    }

    //按键光效序列索引
    public enum SEQ_INDEX : int
    {
        PACK_HEAD = 0,          //固件头 SEQ_INDEX
        MASTER = 1,             //主命令
        SEQ_CMD = 2,            //序列命令 (SEQ_CMD)
        ALL_PACK_CNT = 3,       //总数据包个数(2 bytes)
        CUR_PACK_NUM = 5,       //当前个数(2 bytes)
        LAST_PACK_STEP = 7,     //最后一包中的step个数(1 byte)

        KEY_COL = 8,            //当前按下的列
        KEY_ROW = 9,            //当前按下的行
        ALL_STEP = 10,          //总数据步数(2 bytes)
        STEP_INTERVAL = 12,     //步间延时(4 bytes)
        STEP_TYPE = 16,         //数据类型
        STEP_COL = 17,
        STEP_ROW = 18,
        STEP_MOUSE = 17,
        STEP_STATUS = 19,       //0 release
    }

    public enum LIGHT_INIT_CMD : int
    {
        MB_INIT_CMD = 0x00,
        MT_INIT_CMD = 0x01,
        ME_INIT_CMD = 0x02,
        MEC_SEQ_INIT_CMD = 0x03,
        EQ_INIT_CMD = 0x04,
    }

    /// <summary>
    /// Init sub-commands written at INIT_INDEX.INIT_MODE. Apart from the CRC codes, which equal
    /// their MASTER_CMD counterparts, these numbers do not match MASTER_CMD. For example,
    /// KEY_M1_INIT is 0x02 while MASTER_CMD.KEY is 3, so the two tables must not be mixed.
    /// </summary>
    public enum INIT_CMD : int
    {
        KEY_M1_CRC_INIT = 0xc1,          //M1 按键CRC
        KEY_M2_CRC_INIT = 0xc2,          //M2 按键CRC
        CBK_M1_CRC_INIT = 0xc3,          //一键CRC初始化
        ME_CRC_INIT = 0xc5,          //单键特效CRC校验
        PIC_CRC_INIT = 0xc6,          //图片CRC初始化

        INIT_START   = 0x00,          //初始化开始
        INFO_INIT = 0xf0,          //info
        G24_INIT = 0x0F,          //射频初始化
        LIGHT_INIT   = 0x11,          //光效初始化
        DEV_INIT     = 0x01,          //设备初始化        
        LAYER_KEY_INIT     = 0x0C,    //组合按键初始化
        KEY_M1_INIT     = 0x02,       //按键初始化
        KEY_M1_SEQ_INIT = 0x03,       //按键序列初始化
        KEY_M2_INIT     = 0x04,       //按键初始化
        KEY_M2_SEQ_INIT = 0x05,       //按键序列初始化
        CBK_M1_INIT     = 0x0d,       //一键功能初始化
        CBK_M1_SEQ_INIT = 0x0e,       //一键功能序列初始化

        MB_INIT      = 0x06,          //光效 MB初始化
        MT_INIT      = 0x07,          //光效 MT初始化
        ME_INIT      = 0x08,          //光效 ME初始化
        ME_SEQ_INIT  = 0x0a,          //光效 按键序列列初始化
        MC_INIT      = 0x09,          //光效 MC初始化      
        MA_INIT      = 0x0b,          //光效 MA初始化

        PIC_INIT     = 0x10,          //图片初始化       
        PIC_CFG_INIT     = 0x12,          //图片配置初始化 

        INIT_END     = 0xfe,          //初始化结束
        /// <summary>
        /// 238 is 0xEE and sits between the other high codes, 0xF0 and 0xFE.
        /// </summary>
        DRIVER_SLAVE_TEST = 238,

    }

    //头部命令
    public enum HEAD_CMD : int
    {
        FAST_CONN = (0x01 << 1),      //快连
        HAND = (0x01 << 2),           //握手
        MASTER_PROC = (0x01 << 3),    //命令
        FAST_INFO = (0x01 << 4),      //快速信息
        PIC = (0x01 << 5),            //图片
    }

    //初始化命令索引
    public enum INIT_INDEX : int
    {
        PACK_HEAD = 0,          //固件头 INIT_INDEX
        MASTER = 1,             //主命令
        INIT_MODE = 2,          //初始化命令 INIT_MODE
        INIT_ALL_PACK_CNT = 3,  //总数据包个数
        INIT_CUR_PACK_CNT = 5,  //当前个数
        INIT_LAST_PACK_SIZE = 7,//最后一包中数据个数
        INIT_DATA = 8,
    }

    //电池命令索引
    public enum BAT_CMD_INDEX : int
    {
        BAT_LEVEL = 2,          //电池电量 
    }

    //联动命令索引
    public enum ASSOCIATE_CMD_INDEX : int
    {
        PACK_HEAD = 0,          //固件头 INIT_INDEX
        MASTER = 1,             //主命令
        IS_FORCE_SET = 2,       //是否强令
        ASSOCIATE_MODE = 3,     //联动模式
    }

    //快连命令索引
    public enum FAST_CONN_CMD_INDEX : int
    {
        FC_DEV_MODE = 2,
        FC_MB_ACTIVE = 3,
        FC_MB_MODE = 4,
        FC_EQ_STREAM_SPEED = 5,       //调色板流光速度
        FC_EQ_SPEC_SPEED = 7,        //调色板动光速度
        FC_EQ_SPEC_COUNT = 9,        //调色板动光数量
        FC_EQ_MAIN_GAIN = 10,
        FC_EQ_SPEC_GAIN = 11,
        FC_LIGHT_SYNC_ACTIVE = 17,      //光效灯是否同步
        FC_ROM_VERSION = 18,            //ROM版本
    }

    //设备信息命令索引
    public enum DEV_INFO_CMD_INDEX : int
    {
        /// <summary>
        /// The serial number occupies bytes 2..7, ahead of the ROM version at 8.
        /// </summary>
        DI_SERIAL_NUM = 2,            //设备序列号
        DI_ROM_VER = 8,               //ROM版本
    }

    //设备参数索引
    public enum DEV_INDEX : int
    {
        PACK_HEAD = 0,              //固件头
        MASTER = 1,                 //主命令
        DEV_MODE = 2,               //背光开启模式
        KEY_MEM_NUM = 3,            //快速通道方案
        BRIGHT = 4,                 //当前亮度
        LIGHT_MODE = 5,             //光效模式
        MC_BRIGHT = 6,              //光效亮度
        MC_IS_SYNC = 7,             //光效是否同步
        MULTIPLEX_CONFIG = 8,       //多重模式配置
        KEY_DELAY = 9,              //默认按键延时
        ME_ARGB_SPEED = 10,         //单点光效变光速度(2 bytes)
        ME_SPREAD_SPEED = 12,       //单点光效扩散速度(2 bytes)
        MT_BREATH_SPEED = 14,       //顶部呼吸速度
        MT_GRADIENT_SPEED = 15,     //顶部渐变速度
        MULTIPLEX_CONFIG2 = 16,     //多重模式配置2
        MULTIPLEX_CONFIG3 = 17,     //多重模式配置3
        FN_MB_MODE = 18,
        FN_MC_MODE = 19,
    }

    //channel命令索引
    public enum G24_INDEX : int
    {
        PACK_HEAD = 0,          //固件头
        MASTER = 1,             //主命令
        CHANNEL = 2,            //信道
    }

    /// <summary>
    /// The channel is at byte 3, after three spare bytes, and the 32-bit addr follows, for 8 bytes
    /// in total.
    /// </summary>
    public struct G24_Config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public uint addr;
    };

    public enum KEY_LAYER_CONFIG_INDEX : int
    {
        PACK_HEAD = 0,              //目的
        MASTER = 1,                 //master
        KEY_LAYER = 2,              //字符层切换
        KEY_LAYER1_ACTIVE = 3,      //层1激活Active
        LAYER_KEY_ROW = 4,           //层键row
        LAYER_KEY_COL = 5,           //层键col
    }

    //按键模式
    public enum KEY_MODE : int
    {
        MOD = 0,       //普通模式
        PROG = 1,      //可编程模式
        MEDIA = 2      //多媒体模式
    }

    //按键路径索引
    public enum KEY_PROG_INDEX : int
    {
        PACK_HEAD = 0,               //FIRMWARE_DATA_HEAD_PACK
        MASTER = 1,                  //DEV CMD1
        KEY_CMD_TYPE = 2,            //KEY_PROG_TYPE_CMD
        KEY_MEM = 3,                 //选择按键的内存
        /// <summary>
        /// KEY_ALL_STEP covers bytes 4-5.
        /// </summary>
        KEY_ALL_STEP = 4,            //步骤总数

        KEY_ROW = 6,                 //位置行
        KEY_COL = 7,                 //位置列
        KEY_MODE = 8,                //模式
        KEY_TYPE = 9,                //有效类型

        DES_ROW = 10,                //目标位置行
        DES_COL = 11,                //目标位置列

        DES_MOUSE_BUTTON = 10,       //mouse按钮
        DES_MOUSE_X = 11,            //目标位置X
        DES_MOUSE_Y = 13,            //目标位置Y
        DES_MOUSE_WHEEL = 15,        //滚轮

        MODE = 16,                   //模式
        KEY_HOT_INTERVAL = 17,       //按键intervale,ms.

        KEY_STEP = 9,                //步骤开关
        KEY_IS_ROLL = 11,            //是否滚动模式
        KEY_IS_COMBO_MODE = 12,      //是否组合键模式
        KEY_ROLL_DELAY = 13,         //滚动模式延时

        MEIDA_BYTE = 9,              //高位低位
        MEIDA_DATA = 10,             //media data
        MEIDA_UP_CLEAR = 11,         //up clear
        MEIDA_NULL = 12,             //null

    }

    //CBK SEQ
    public enum CBK_CFG_INDEX : int
    {
        PACK_HEAD = 0,                  //固件头
        MASTER = 1,                     //主命令
        CMD = 2,                        //命令

        ALL_STEP = 3,                   //总step个数
        CNT = 5,                        //CBK触发信息个数
        NUM = 6,                        //CBK触发编号（第一个写0，第二个写1...）
        ACTIVED = 7,                    //CBK触发是否激活

        TRIG = 8,                       //CBK 信息

        MODE = 8,          //模式
        MOD_TYPE = 9,      //普通 - 普通键类型
        MOD_DES_ROW = 10,  //普通 - 目标位置行
        MOD_DES_COL = 11,  //普通 - 目标位置列
        MOD_DES_MOUSE_BUTTON = 10,       //普通 - 普通 - mouse按钮
        MOD_DES_MOUSE_X = 11,            //普通 - 普通 - 目标位置X
        MOD_DES_MOUSE_Y = 13,            //普通 - 普通 - 目标位置Y
        MOD_DES_MOUSE_WHEEL = 15,        //普通 - 普通 - 滚轮
        MOD_MODE = 16,     //普通 - 一键功能模式
        MOD_HOT_INTERVAL = 17,     //普通 - 一键功能 - 按键intervale 单位 :ms.

        PROG_STEP = 9,               //普通 - 步骤开关
        PROG_IS_ROLL = 11,           //普通 - 一键功能 - 滚动模式开关
        KEY_IS_COMBO_MODE = 12,      //普通 - 一键功能 - 组合键模式开关
        PROG_ROLL_DELAY = 13,        //普通 - 一键功能 - 滚动模式延时 

        MEIDA_BYTE = 9,              //多媒体 - 高位低位
        MEIDA_DATA = 10,             //多媒体 - 键值
        MEIDA_UP_CLEAR = 11,         //多媒体 - up cmd
    }

    //一键功能下载命令
    public enum CBK_CMD : int
    {
        CBK_TRIG1_SET = 1,         //一键功能一般模式下载
        CBK_TRIG2_SET = 2,         //一键功能程序模式下载
        CBK_SET = 3,               //一键功能下载
        CBK_REMOVE = 4,            //一键功能清除
        CBK_IMPORT = 5,                 //导入文件
        CBK_IMPORT_START = 6,           //启动导入数据
        CBK_IMPORT_GET = 7,             //导入数据数据
        CBK_CLEAR = 8,             //一键功能清除
    }

    //快速通道 key模式
    public enum KEY_TYPE : int
    {
        KEY = 0,      //按键
        MOUSE = 1     //鼠标
    }

    //密集通道 CRC值下载Index
    public enum CRC_INDEX : int
    {
        CRC_LAYER = 2,                       //CRC_LAYER
        CRC_VALUE = 3,
    }

    //非编程模式
    public enum ModModePageCmd
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        CANCEL = 0x12,             //取消
        CLOSE = 0x1F,              //关闭
    }

    //编程模式
    public enum ProgModePageCmd
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        RECORD = 0x12,             //录制
        COMPLETE = 0x13,           //完成
        APPLY_DELAY = 0x16,        //应用延时
        CANCEL_DELAY = 0x17,       //取消延时
        CLOSE = 0x1F,              //关闭
    }

    //media多媒体模式
    public enum MediaModePageCmd
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        CANCEL = 0x12,             //取消
        CLOSE = 0x1F,              //关闭
    }

    //全键编程
    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,                   //打开
        MOD = 0x11,                    //非编程模式
        PROG = 0x12,                   //编程模式
        MEDIA = 0x13,                  //多媒体模式

        RESET = 0x15,     //重置
        LOCK   = 0x16,     //锁定按键

        SELECTOR_RETURN = 0x17,    //选择器返回
        IMPORT = 0x18,             //导入
        EXPORT = 0x19,             //导出

        SUB_CLOSE = 0x1D,          //小页面开始关闭动画
        SUB_CLOSE_OVER = 0x1E,     //小页面完成动画
        CLOSE = 0x1F,              //关闭
    }

    //组合键编程
    public enum ComboKeyProgPageCmd
    {
        OPEN = 0x10,               //打开
        ADD = 0x11,                //添加首位置
        DEL = 0x12,                //删除
        SAVE = 0x14,               //保存
        CLEAR = 0x15,              //清空
        CHANGE = 0x16,           //改变

        SELECTOR_OPEN = 0x1B,      //打开选择器
        SELECTOR_RETURN = 0x1C,    //选择器返回
        SUB_CLOSE = 0x1D,          //小页面开始关闭动画
        SUB_CLOSE_OVER = 0x1E,     //小页面完成动画
        CLOSE = 0x1F,              //关闭
        IMPORT = 0x20,               //导入
        EXPORT = 0x21,               //导出
    }

    //按键层
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,                   //打开
        SAVE = 0x11,                    //保存
        CANCEL = 0x12,                   //取消
        CLOSE = 0x1F,                  //关闭
    }

    //宏录制
    public enum CBKTrigPageCmd
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        RECORD = 0x12,             //录制
        COMPLETE = 0x13,           //完成
        APPLY_DELAY = 0x16,        //应用延时
        CANCEL_DELAY = 0x17,       //取消延时
        CLEAR = 0x18,              //清空

        NEXT  = 0x19,   //次数
        MOD = 0x1A,     //普通按键
        PROG = 0x1B,    //编程按键
        MEDIA = 0x1C,   //多媒体按键
        SELECTOR_RETURN = 0x1D,    //选择器返回

        CLOSE = 0x1F,              //关闭
    }

    /// <summary>
    /// Same layout as the M96F struct of this name. Packet code for one model relies on both
    /// keeping identical field order.
    /// </summary>
    public struct ModeKeyStruct
    {
        public byte type;          //普通键类型
        public byte keyRow;        //按键坐标
        public byte keyCol;        //按键坐标
        public byte mouseButton;    //mouse按钮
        public ushort mouseX;       //目标位置X
        public ushort mouseY;       //目标位置Y
        public byte mouseWheel;     //滚轮
        public byte mode;           //可编程模式
        public ushort interval;      //执行间隔
    }

    /// <summary>
    /// Device configuration in packet order starting at DEV_INDEX.DEV_MODE. It is 16 bytes, so
    /// inserting or widening a field shifts every later DEV_INDEX offset.
    /// </summary>
    public struct DevCfg
    {
        public byte devPlexConfig;          //背光开启模式 1个字节
        public byte keyMemNum;              //快速通道方案 1个字节
        public byte bright;                 //当前亮度 1 byte
        public byte light_mode;             //光效模式 1 byte
        public byte circleBright;             //光效亮度 1 byte
        public byte circleSync;             //光效模式 1 byte

        public byte multiPlexConfig; //多重模式配置, 0b xxx_xxx_ mode1=0 -使用 Fn 键关闭字母键灯，mode1=1 - 使用备用按键（Menu）来关闭字母键灯
        public byte keyDelay; //默认按键延时 1 byte
        public ushort meArgbSpeed;            //当前单点光效变光速度 2byte
        public ushort meSpreadSpeed;          //当前单点光效扩散速度 2byte
        public byte mtBreathSpeed;          //mt顶部呼吸速度 1byte
        public byte mtGradientSpeed;        //mt顶部渐变速度 1byte
        public byte multiPlexConfig2; //多重模式配置
        public byte multiPlexConfig3;
    }

    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public MediaKeyStruct media;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    /// <summary>
    /// Header of 4 + 4 = 8 bytes, matching FKP_OFFSET.INIT_STRUCT_OFFSET. The key array is a
    /// reference and is not counted.
    /// </summary>
    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    }

    /// <summary>
    /// The trigger keys are a 160-bit mask spread over five uints of 32 keys each. Key index 40,
    /// for example, is bit 8 of trig_key_row1.
    /// </summary>
    public struct CBKStruct
    {
        public byte is_actived;
        public byte mode;            
        public MediaKeyStruct media;
        public uint trig_key_row0;        //0 - 31
        public uint trig_key_row1;        //32 - 63
        public uint trig_key_row2;        //64 - 95
        public uint trig_key_row3;        //96 - 127
        public uint trig_key_row4;        //128 - 159
        public ModeKeyStruct mod;         //普通模式
        public ProgKeyStruct prog;         //编程模式
    }

    /// <summary>
    /// Header of 4 + 2 + 1 + 1 = 8 bytes, matching CBKP_OFFSET.INIT_STRUCT_OFFSET. key_cnt is a
    /// byte, so at most 255 entries can be described.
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
    /// Same 8-byte header as CBKProgStruct, with is_enabled in the byte that CBKProgStruct leaves
    /// as nullA.
    /// </summary>
    public struct CBKProgStruct111
    {
        public uint crc_value;
        public ushort allStep;
        public byte is_enabled;
        public byte key_cnt;
    }

    public enum CBKP_OFFSET : int
    {
        INIT_STRUCT_OFFSET = 8,
    }

    public enum FKP_OFFSET : int
    {
        INIT_STRUCT_OFFSET = 8,
    }

    public enum AboutPageCmd
    {
        OPEN = 0x10,               //打开
        COPY_ID = 0x11,            //点击复制ID
        LAG_TEST = 0x12,            //延时测试
        CLOSE = 0x1F,              //关闭
    }
}
