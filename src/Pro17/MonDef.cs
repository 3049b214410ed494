namespace RenraDex.Keyboard.Pro17
{
    // 导航界面
    public enum NaviPageCMD
    {
        NULL = 0x00,  // null
        OPEN = 0x10,  // 打开
        KEY_PROG = 0x11,  // 全键编程
        MIX_BUTTOM = 0x12,  // 混合模式_底光层
        MIX_ATTACH = 0x13,  // 混合模式_附加层
        MIX_TOP = 0x14,  // 混合模式_顶光
        MIX_ENTER = 0x15,  // 混合模式_enter
        MIX_CIRCLE = 0x16,  // 混合模式_圆环区
        SUB_CLOSE = 0x1D,  // 子界面_关闭
        SUB_CLOSE_OVER = 0x1E,  // 子界面_关闭完成
        CLOSE = 0x1F,  // 关闭
        FACTORY_RESET = 0xCC,//恢复出厂设置
        IAP_MODE = 0xDD,//升级
        LANGUAGE = 0xFD,  // 语言
        ABOUT = 0xFE,
        TEST = 0xFF,  // 测试
    }
    // 关于界面
    public enum AboutPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,

        // 普通模式(耗电较大)
        HIGH_POWER_MODE = 0x00,
        // 省电模式(耗电较小、暴力掉电)
        LOW_POWER_MODE = 0x10,

        POWER_MODE_BIT = 0x10,
    }
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }
    public enum conn_mode_t
    {
        USB_MODE = (int)power_mode_t.LOW_POWER_MODE - 1,
        BLE_MODE1 = 0,
        BLE_MODE2 = 1,
    }
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE,
        ALL_PACK_CNT = 0x03,
        CUR_PACK_NUM = 0x05,
        LAST_PACK_STEP = 0x07,
        KEY_COL = 0x08,
        KEY_ROW = 0x09,
        ALL_STEP = 0x0A,
        STEP_INTERVAL = 0x0C,
        STEP_TYPE = 0x10,
        STEP_COL = 0x11,//STEP - 鼠标
        STEP_ROW = 0x12,//STEP - 鼠标
        STEP_MOUSE = 0x11,//STEP - 鼠标
        STEP_STATUS = 0x13,
    }

    // 编程界面
    public enum ProgModePageCmd
    {
        OPEN = 0x10,  // 打开
        SAVE = 0x11,  // 保存
        RECORD = 0x12,  // 录制
        COMPLETE = 0x13,  // 录制完成
        APPLY_DELAY = 0x16,  // 延迟应用
        CANCEL_DELAY = 0x17,  // 取消延迟应用
        CLOSE = 0x1F,  // 关闭
    }

    // 全键编程
    public enum FullKeyProgPageCmd
    {
        /// <summary>
        /// The full-key programming page uses 0x11..0x17 for its sub-pages, while Mon65
        /// KeyProgPageCmd uses 0x01..0x07 for the same actions.
        /// </summary>
        OPEN = 0x10,  // 打开
        MOD = 0x11,  // 组合键
        PROG = 0x12,  // 宏
        MEDIA = 0x13,  // 多媒体
        RESET = 0x15,  // 恢复
        LOCK = 0x16,  // 锁定
        SELECTOR_RETURN = 0x17,  // 选择返回
        SUB_CLOSE = 0x1D,  // 子界面_关闭
        SUB_CLOSE_OVER = 0x1E,  // 子界面_关闭完成
        CLOSE = 0x1F,  // 关闭
    }
    public enum ModModePageCmd
    {
        OPEN = 0x10,   //打开
        SAVE = 0x11,   //保存
        CANCEL = 0x12,  // 取消
        CLOSE = 0x1F,   //关闭
    }
    public enum MediaModePageCmd
    {
        OPEN = 0x10,    //打开
        SAVE = 0x11,    //保存
        CANCEL = 0x12,  //取消
        CLOSE = 0x1F,   //关闭
    }
    // 单键层
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,  // 打开
        SAVE = 0x11,  // 保存
        CANCEL = 0x12,  // 取消
        CLOSE = 0x1F,  // 关闭
    }
    public enum FKP_OFFSET
    {
        /// <summary>
        /// Key entries in the init payload start 8 bytes in, after the two uint fields crcValue and
        /// allStep of FullKeyProgStruct.
        /// </summary>
        INIT_STRUCT_OFFSET = 0x08,
    }
    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    }
    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
        public MediaKeyStruct media;
    }
    public struct ModeKeyStruct
    {
        public byte type;
        public byte keyRow, keyCol;
        public byte mouseButton;
        public ushort mouseX, mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;
    }

    // 键值类型定义
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        KEY_CMD_TYPE,
        KEY_ALL_STEP = 0x12,
        KEY_ROW = 0x03,
        KEY_COL,
        //组合键设置
        KEY_MODE,
        KEY_TYPE,
        DES_ROW = 0x07,
        DES_COL,
        DES_MOUSE_BUTTON,
        DES_MOUSE_X = 0x0A,
        DES_MOUSE_Y = 0x0C,
        DES_MOUSE_WHEEL = 0x0E,
        MODE = 0x0F,
        KEY_HOT_INTERVAL,//0x10
        KEY_STEP = 6,
        KEY_IS_ROLL = 8,
        PROG_NULL = 9,
        KEY_ROLL_DELAY = 10,
        MEIDA_BYTE = 0x06,
        MEIDA_DATA, MEIDA_UP_CLEAR, MEIDA_NULL,
    }

    // 一体式的方案
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xC1,
        KEY_M2_CRC = 0xC2,
        KEY_M3_CRC = 0xC3,
        KEY_M4_CRC = 0xC4,
        ME_CRC = 0xC5,
        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,
        DEV = 0x02,  // 全局设置
        KEY_LAYER = 0x0C,  // 单键层
        KEY = 0x03,
        KEY_SEQ = 0x04,
        MB = 0x05,  // 底光
        MB_EQ = 0x06,  // 均衡器图形
        MA = 0x07,  // 附加层
        MT = 0x08,  // 顶光
        ME = 0x09,  // 区域
        ME_SEQ = 0x0A,
        MC = 0x0B,  // 圆环区
        BAT = 0xB1,  // 电量
        HOOK_OP = 0xE1,
        HOOK_ED = 0xE2,
        DRIVER_OP = 0xF1,  // 驱动安装
        DRIVER_ED = 0xF2,  // 驱动安装结束
        FN_OP = 0xF3,  // Fn按下
        FN_ED = 0xF4,  // Fn松开
        PLAY_NEXT = 0xF5,  // 播放器下一曲
        PLAY_PREVIOUS = 0xF6,  // 播放器上一曲
        PLAY_PAUSE = 0xF7,  // 播放器暂停/播放
        SAVE_END = 0xFE,
        FACTORY_RESET = 0xCC,  // 恢复出厂设置
        IAP_MODE = 0xDD,
    }

    /// <summary>
    /// FAST_CONN and MASTER_PROC are sent to the device, and HAND is the status the device reports.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,  // 快速连接
        HAND = 0x04,  // 读驱动状态
        MASTER_PROC = 0x08,
    }

    /// <summary>
    /// The fifth field is BRIGHT_SCALE here, where Mon65 has LIGHT_MODE. Offsets are the same:
    /// BRIGHT_SCALE=5, MC_BRIGHT=6, KEY_DELAY=9, speeds from 0x0A.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD = 0x00, MASTER,
        DEV_MODE, KEY_MEM_NUM, BRIGHT, BRIGHT_SCALE, MC_BRIGHT, MC_IS_SYNC, MULTIPLEX_CONFIG, KEY_DELAY,
        ME_ARGB_SPEED = 0x0A, ME_SPREAD_SPEED = 0x0C, MT_BREATH_SPEED = 0x0E, MT_GRADIENT_SPEED = 0x0F,
        FN_MB_MODE = 0x11, FN_MC_MODE = 0x13,
    }

    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD, MASTER, KEY_LAYER, KEY_LAYER1_ACTIVE, LAYER_KEY_ROW, LAYER_KEY_COL
    }

    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 0x02,
        FC_MB_ACTIVE = 0x03,
        FC_MB_MODE = 0x04,
        FC_EQ_STREAM_SPEED = 0x05,
        FC_EQ_SPEC_SPEED = 0x07,
        FC_EQ_SPEC_COUNT = 0x09,
        FC_EQ_MAIN_GAIN = 0x0A,
        FC_EQ_SPEC_GAIN = 0x0B,
        FC_LIGHT_SYNC_ACTIVE = 0x11,
        FC_ROM_VERSION = 0x12,
    }

    public enum INIT_INDEX
    {
        PACK_HEAD, MASTER, INIT_MODE, INIT_ALL_PACK_CNT = 0x03, INIT_CUR_PACK_CNT = 0x05, INIT_LAST_PACK_SIZE = 0x07,
        INIT_DATA = 0x08,
    }
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xC1,  // 读取从机1键值校验
        KEY_M2_CRC_INIT = 0xC2,  // 读取从机2键值校验
        KEY_M3_CRC_INIT = 0xC3,  // 读取从机3键值校验
        KEY_M4_CRC_INIT = 0xC4,  // 读取从机4键值校验
        ME_CRC_INIT = 0xC5,

        INIT_START = 0x00,  // 开始
        DEV_INFO = 0xF0,  // 设备信息
        DEV_INIT = 0x01,
        LAYER_KEY_INIT = 0x0C,  // 单键层
        KEY_M1_INIT = 0x02,  // 全键点位 1号从机
        KEY_M1_SEQ_INIT = 0x03,  // 全键流逝 1号从机
        KEY_M2_INIT = 0x04,  // 全键点位 2号从机
        KEY_M2_SEQ_INIT = 0x05,  // 全键流逝 2号从机
        KEY_M3_INIT = 0xB2,  // 全键点位 3号从机
        KEY_M3_SEQ_INIT = 0xB3,  // 全键流逝 3号从机
        KEY_M4_INIT = 0xB4,  // 全键点位 4号从机
        KEY_M4_SEQ_INIT = 0xB5,  // 全键流逝 4号从机
        MB_INIT = 0x06,  // 底光
        MT_INIT = 0x07,  // 顶光
        ME_INIT = 0x08,  // 区域
        ME_SEQ_INIT = 0x0A,
        MC_INIT = 0x09,  // 圆环区
        MA_INIT = 0x0B,  // 激光
        INIT_END = 0xFE,  // 结束

        DRIVER_SLAVE_TEST = 0xEE,  // 驱动测试
    }
    public enum LIGHT_INIT_CMD
    {
        /// <summary>
        /// Sequential codes from 0: MB=0, MT=1, ME=2, MEC_SEQ=3, EQ=4.
        /// </summary>
        MB_INIT_CMD = 0x00, MT_INIT_CMD, ME_INIT_CMD, MEC_SEQ_INIT_CMD, EQ_INIT_CMD,
    }
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 0x02,
    }

    public enum CRC_INDEX
    {
        CRC_LAYER = 0x02,
        CRC_VALUE = 0x03,
    }
    public interface ISoundPlayer : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }

    /// <summary>
    /// The field order follows DEV_INDEX. brightScale occupies the byte at offset 5.
    /// </summary>
    public struct DevCfg
    {
        public byte devMode, keyMemNum, bright, brightScale;
        public byte circleBright;      //圆环区亮度
        public byte circleSync;        //圆环区同步开关
        public byte multiPlexConfig;

        public byte keyDelay;
        public ushort meArgbSpeed;      //单键呼吸速度
        public ushort meSpreadSpeed;    //单键扩散速度
        public byte mtBreathSpeed;     //顶光呼吸速度
        public byte mtGradientSpeed;   //顶光渐变速度

        public byte syncActiveMode;
        public byte nullA;
    }

    // MA_
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,  // 水波
        LASER = 2,  // 激光
    }
    public enum MA_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE,
        SPEED1 = 0x03,
        SPEED2 = 0x05,
        IS_CUSTOM_RGB = 0x07,
        R, G, B
    }

    // 混合模式
    // 附加层
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,  // 打开
        MA_RIPPLE = 0x11,  // 水波
        MA_LASER = 0x12,  // 激光
        SUB_CLOSE = 0x1D,  // 子界面_关闭
        SUB_CLOSE_OVER = 0x1E,  // 子界面_关闭完成
        CLOSE = 0x1F,  // 关闭
    }
    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }

    // 底光
    public enum MixButtomPageCmd
    {
        OPEN = 0x10,  // 打开
        MB_EQ = 0x11,  // 均衡器
        MB_BREATH = 0x12,  // 呼吸
        MB_STREAM = 0x13,//流光
        MB_STAR = 0x14,  // 星火
        MB_NORMALLY = 0x15,  // 常亮
        MB_GRADIENT = 0x16,  // 渐变
        MB_ROLL = 0x17,  // 滚珠
        MB_RIPPLE = 0x18,  // 水波
        MB_WIND = 0x19,  // 风行
        SUB_CLOSE = 0x1D,  // 子界面_关闭
        SUB_CLOSE_OVER = 0x1E,  // 子界面_关闭完成
        CLOSE = 0x1F,  // 关闭
    }
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,    //打开
        SET_RECORD_DEVICE = 0x01,//设置录音设备
        EQ_EXT_RESET = 0x1E,    //EQ重置
        CLOSE = 0x1F,    //关闭
        TEST_ADD = 0xE0,	//测试 - 打开声卡
    }
    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MB_StarPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MB_RollPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MB_WindPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    // MB_
    public enum MB_MODE_CMD
    {
        EQ = 1,  // 均衡器
        NORMALLY,  // 常亮
        BREATH,  // 呼吸
        GRADIENT,  // 渐变
        STREAM,  // 流光
        STAR,  // 星火
        ROLL,  // 滚珠
        RIPPLE,  // 水波
        WIND,  // 风行
    }
    /// <summary>
    /// The EQ fields reuse the RGB offsets 0x07..0x0A, so the mode sent with the packet decides
    /// which meaning applies.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE,
        SPEED1 = 0x03,
        SPEED2 = 0x05,
        IS_CUSTOM_RGB = 0x07,
        R, G, B,
        EQ_MODE = 0x07,
        EQ_BUTTOM_MODE = 0x08,
        EQ_MAIN_GAIN = 0x09,
        EQ_SPEC_GAIN = 0x0A,
    }

    // 顶光
    public enum MixTopPageCmd
    {
        OPEN = 0x10,  // 打开
        NORMALLY = 0x11,  // 常亮
        BREATH = 0x12,  // 呼吸
        GRADIENT = 0x13,//渐变
        RESET = 0x1B,  // 重置
        SELECTOR_RETURN = 0x1C,  // 选择 返回
        SUB_CLOSE = 0x1D,  // 子界面_关闭
        SUB_CLOSE_OVER = 0x1E,  // 子界面_关闭完成
        CLOSE = 0x1F,  // 关闭
    }

    // MT_
    public enum MT_MODE_CMD
    {
        NORMALLY = 1,  // 常亮
        BREATH = 2,  // 呼吸
        GRADIENT = 3,  // 渐变
    }
    public enum MT_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        COL, ROW,
        REGION,
        ACTIVE,
        MODE,
        R, G, B
    }
    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,  // 打开
        SAVE = 0x11,  // 保存
        CANCEL = 0x12,  // 取消
        CLOSE = 0x1F,  // 关闭
    }

    // 圆环
    public enum MixCirclePageCmd
    {
        OPEN = 0x10,  // 打开
        MC_APM_STREAM = 0x11,
        MC_STREAM,
        MC_APM_GRADIENT,
        MC_BREATH,
        MC_GRADIENT,
        MC_STAR,
        MC_NORMALLY,
        MC_BLINK,
        MC_APM_REPTILE,
        SUB_CLOSE = 0x1D,  // 子界面_关闭
        SUB_CLOSE_OVER = 0x1E,  // 子界面_关闭完成
        CLOSE = 0x1F,  // 关闭
    }
    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MC_StarPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,  // 打开
        CLOSE = 0x1F,  // 关闭
    }
    // MC_MODE_CMD
    public enum MC_MODE_CMD
    {
        APM_GRADIENT = 1,  // 气流渐变
        APM_STREAM,  // 气流流光
        BREATH,  // 呼吸
        GRADIENT,  // 渐变
        STREAM,  // 流光
        STAR,  // 星火
        NORMALLY,  // 常亮
        BLINK,  // 爆闪
        APM_REPTILE,  // 爬行
    }
    /// <summary>
    /// MODE sits at 0x03, so the circle offsets run one byte later than the MB/MA packets.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE = 0x03,
        SPEED1 = 0x04,
        SPEED2 = 0x06,
        IS_CUSTOM_RGB = 0x08,
        R, G, B
    }

    // 区域
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,  // 打开
        SINGLE = 0x11,  // 单键
        AREA = 0x12,  // 区域
        LAZER = 0x13,  // 激光
        RIPPLE = 0x14,//水波
        PROG = 0x15,  // 编程
        RESET = 0x1A,  // 重置
        LOCK = 0x1B,  // 锁定
        SELECTOR_RETURN = 0x1C,  // 选择 返回
        SUB_CLOSE = 0x1D,  // 子界面_关闭
        SUB_CLOSE_OVER = 0x1E,  // 子界面_关闭完成
        CLOSE = 0x1F,  // 关闭
    }
    public enum ME_CustomPageCMD
    {
        OPEN = 0x10,  // 打开
        SAVE = 0x11,  // 保存
        RECORD = 0x12,  // 录制
        COMPLETE = 0x13,  // 录制完成
        MOUSE_HOOK_PAUSE = 0x14,  // 鼠标监听暂停
        MOUSE_HOOK_RESUME = 0x15,  // 鼠标监听继续
        APPLY_DELAY = 0x16,  // 延迟应用
        CANCEL_DELAY = 0x17,  // 取消延迟应用
        CLOSE = 0x1F,  // 关闭
    }
    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,  // 打开
        SAVE = 0x11,  // 保存
        CANCEL = 0x12,  // 取消
        CLOSE = 0x1F,  // 关闭
    }
    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,  // 打开
        SAVE = 0x11,  // 保存
        CANCEL = 0x12,  // 取消
        CLOSE = 0x1F,  // 关闭
    }
    // ME_
    public enum ME_MODE_CMD
    {
        SINGLE = 1,  // 单键
        AREA,  // 区域
        LAZER,  // 激光
        RIPPLE,  // 水波
        CUSTOM,  // 自定义
    }
    /// <summary>
    /// STEP is set to 0x12 so macro steps are 2-byte aligned. ME_ALL_STEP takes 0x03-0x04.
    /// </summary>
    public enum ME_INDEX  // 长度：19, 20
    {
        PACK_HEAD = 0x00,
        MASTER,
        ME_CMD,
        ME_ALL_STEP = 0x03,
        KEY_COL = 0x05,
        KEY_ROW = 0x06,
        IS_LOCK = 0x07,
        MODE = 0x08,
        IS_CUSTOM_RGB = 0x09,
        LED_R = 0x0A,
        LED_G = 0x0B,
        LED_B = 0x0C,
        IS_ROLL = 0x0D,
        ROLL_DELAY = 0x0E,
        STEP = 0x12, //宏定义2字节对齐，0x11，改为0x12
    }
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x0C, // 12
    }
    /// <summary>
    /// nullA and nullB pad the two leading bytes out to four, so isCustomRGB begins at offset 4.
    /// </summary>
    public struct ME_KeyStruct
    {
        public byte locked;
        public byte mode;
        public byte nullA, nullB;
        public byte isCustomRGB;
        public byte r, g, b;
        public ME_CustomStruct custom;
    }

    // 顶光和底光、灯效 公共
    public struct MixTop
    {
        public MT_Led[,] led;
    }
    public struct MT_Led
    {
        public byte actived;//当激活状态为false时只使用常亮的参数，忽略呼吸和渐变
        public byte mode;
        public MT_Light normally, breath;
    }
    public struct MT_Light
    {
        public byte r, g, b;
    }
    public struct MixButtom
    {
        public byte mode;
        public byte nullA;
        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient, stream, star, roll, ripple, wind;
    }
    public struct MB_Light
    {
        public ushort speed1, speed2;
    }
    public struct MB_Eq
    {
        public byte mode, buttomMode;
        public ushort stream_speed, spec_speed;
        public byte spec_count;
        public sbyte main_gain, spec_gain1, spec_gain2, spec_gain3, spec_gain4, spec_gain5, spec_gain6;
    }
    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r, g, b;
    }
    public struct MB_Breath
    {
        public byte isCustomRGB;
        public byte r, g, b;
        public ushort speed1;
    }

    public struct MixCircle
    {
        public byte mode;
        public byte nullA;
        public MC_Breath breath;
        public MC_Light gradient, stream, star;
        public MC_Light apmGradient, apmStream;
        public MC_Normally normally;
        public MC_Breath blink;
        public MC_Breath apm_reptile;
    }
    public struct MC_Light
    {
        public ushort speed1, speed2;
    }
    public struct MC_Normally
    {
        public byte isCustomRGB;
        public byte r, g, b;
    }
    public struct MC_Breath
    {
        public byte isCustomRGB;
        public byte r, g, b;
        public ushort speed1;
    }

    /// <summary>
    /// Bytes 6..11 of a Prog key row (KEY_PROG_INDEX.KEY_STEP..KEY_ROLL_DELAY).
    /// </summary>
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte nullA;
        public ushort rollDelay;
    }

    /// <summary>
    /// Bytes 6..9 of a Media key row (KEY_PROG_INDEX.MEIDA_*).
    /// </summary>
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        public byte nullA;
    }

    /// <summary>
    /// ME_INDEX.IS_ROLL..STEP of a custom MixEnter key, laid out as ME_Custom's fixed fields.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
    }

    /// <summary>
    /// The ME_INIT reply: crc, allStep, the entire-board settings, then the keys at ME_OFFSET.
    /// </summary>
    public struct MixEnterStruct
    {
        public uint crcValue;
        public ushort allStep;
        public byte entireMode, entireCustomRGB, entireR, entireG, entireB;
        public ME_KeyStruct[,] key;
    }

    /// <summary>
    /// The region a MixTop edit applies to (MT_INDEX.REGION): the picked light, its row, or all.
    /// </summary>
    public enum KB_MIXTOP_REGION
    {
        SINGLE = 1,
        ROW = 2,
        ALL = 3,
    }

    /// <summary>
    /// Media key codes (MediaKey.data) for index 1, in the order of MediaKey_Checked 0..8.
    /// </summary>
    public enum MediaKeyState
    {
        PLAY_STOP = 0x00,
        PAUSE = 0x02,
        NEXT = 0x04,
        PREV = 0x01,
        VOL_ADD = 0x08,
        VOL_SUB = 0x10,
        MEDIA = 0x20,
        EMAIL = 0x40,
        CALC = 0x80,
    }

    /// <summary>
    /// Media key codes (MediaKey.data) for index 2, in the order of MediaKey_Checked 9..11.
    /// </summary>
    public enum MediaKeyVKState
    {
        LAUNCH_APP1 = 0x02,
        LAUNCH_APP2 = 0x08,
        LAUNCH_MAIL = 0x04,
    }
}
