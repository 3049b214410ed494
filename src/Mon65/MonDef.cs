using RenraDex.Util;

namespace RenraDex.Keyboard.Mon65
{
    // 导航界面
    public enum NaviPageCMD
    {
        /// <summary>
        /// Every navigation and page enum shares OPEN = 0x10 and CLOSE = 0x1F, with 0x1D/0x1E for
        /// sub-page close and close-complete, so a page code outside 0x10..0x1F sits beside those
        /// reserved values.
        /// </summary>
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
    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,

        // 普通模式(耗电较大)
        HIGH_POWER_MODE = 0x00,
        // 省电模式(耗电较小、暴力掉电)
        LOW_POWER_MODE = 0x10,

        /// <summary>
        /// POWER_MODE_BIT has the same value as LOW_POWER_MODE (0x10), so it works as a mask: (x
        /// &amp; 0x10) != 0 means low power. Lookups by value such as Enum.GetName may return
        /// either name.
        /// </summary>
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
        /// <summary>
        /// USB_MODE works out to 0x10 - 1 = 0x0F, so it moves if LOW_POWER_MODE is ever renumbered.
        /// </summary>
        USB_MODE = (int)power_mode_t.LOW_POWER_MODE - 1,
        BLE_MODE1 = 0,
        BLE_MODE2 = 1,
    }
    /// <summary>
    /// Values are byte offsets into a macro-sequence packet. Gaps mark multi-byte fields:
    /// ALL_PACK_CNT fills 0x03..0x04 and CUR_PACK_NUM fills 0x05..0x06.
    /// </summary>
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
        /// <summary>
        /// STEP_MOUSE shares offset 0x11 with STEP_COL, so one byte is read as a column or as mouse
        /// data depending on STEP_TYPE.
        /// </summary>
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

    // MA_
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,  // 水波
        LASER = 2,  // 激光
    }
    /// <summary>
    /// MA_INDEX gives byte offsets in an attach-layer packet. SPEED1 and SPEED2 are two bytes each
    /// (0x03-0x04, 0x05-0x06), so R, G, B fall on 0x08, 0x09, 0x0A.
    /// </summary>
    public enum MA_INDEX : uint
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
    /// The RGB fields and the EQ fields share offsets 0x07..0x0A. EQ_MODE equals IS_CUSTOM_RGB and
    /// EQ_BUTTOM_MODE equals R, so MODE picks which layout applies to the packet.
    /// </summary>
    public enum MB_INDEX : uint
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
    /// <summary>
    /// MT_INDEX has no gaps, so it counts up from 0: COL=2, ROW=3, REGION=4, ACTIVE=5, MODE=6,
    /// R,G,B=7..9.
    /// </summary>
    public enum MT_INDEX : uint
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
    // MC_MODE_CMD

    // MC_
    public enum MC_MODE
    {
        APM_GRADIENT = 0,  // 气流渐变
        APM_STREAM,  // 气流流光
        BREATH,  // 呼吸
        GRADIENT,  // 渐变
        STREAM,  // 流光
        STAR,  // 星火
        NORMALLY,  // 常亮
        BLINK,  // 爆闪
        APM_REPTILE,  // 爬行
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
    /// ME_ALL_STEP is two bytes (0x03-0x04). STEP is placed at 0x12 rather than the next free 0x0F
    /// so that step data stays 2-byte aligned.
    /// </summary>
    public enum ME_INDEX : uint  // 长度：19, 20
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
        /// <summary>
        /// The init payload puts the per-key ME structure at a 12-byte offset (0x0C).
        /// </summary>
        INIT_STRUCT_OFFSET = 0x0C, // 12
    }

    // 顶光和底光、灯效 公共
    public struct MixTop
    {
        public MT_Led[,] led;//[Mouse_Def.ROW_COUNT][Mouse_Def.COL_COUNT];
    }
    public struct MT_Led
    {
        public byte actived;//当激活状态为false时只使用常亮的参数，忽略呼吸和渐变
        public byte mode;//此元素设置后存入配置文件会在每次启动时自动命令设备保持此设置的模式而不必再设置模式
        public MT_Light normally, breath;
    }
    public struct MT_Light
    {
        public byte r, g, b;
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

    public struct MA_Light
    {
        public byte mode;
        public byte nullA;
        public ushort speed1;
        public ushort speed2;
    }

    // 键盘按键编程
    public enum KeyProgPageCmd
    {
        MASTER = 0x00,  // 主界面
        MOD = 0x01,  // 组合键
        PROG = 0x02,  // 宏
        MEDIA = 0x03,  // 多媒体
        RESET = 0x05,  // 恢复
        LOCK = 0x06,  // 锁定
        SELECTOR_RETURN = 0x07,  // 选择返回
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

    // 键值类型定义
    public enum KEY_PROG_INDEX : uint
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
        PROG_STEP,
        PROG_IS_ROLL,
        PROG_NULL,
        PROG_ROLL_DELAY,
        MEIDA_BYTE = 0x06,
        MEIDA_DATA, MEIDA_UP_CLEAR, MEIDA_NULL,
        KEY_STEP = 6,
        KEY_IS_ROLL = 8,
        KEY_ROLL_DELAY = 10,

    }

    // 一体式的方案
    public enum MASTER_CMD
    {
        /// <summary>
        /// CRC codes 0xC1..0xC5 match the INIT_CMD CRC reads, so the same byte asks for a checksum
        /// during init and in normal traffic.
        /// </summary>
        KEY_M1_CRC = 0xC1,
        KEY_M2_CRC = 0xC2,
        KEY_M3_CRC = 0xC3,
        KEY_M4_CRC = 0xC4,
        ME_CRC = 0xC5,
        DRIVER_INIT = 0x00,  //WORD INIT
        SLAVE_INIT = 0x01,
        DEV = 0x02,  // 从各界面改变获取的全局设置，初始化用，共19位
        KEY_LAYER = 0x0C,  // 单键层
        KEY = 0x03,	//TYPE_KEY   KEY_INFO
        KEY_SEQ = 0x04,	//TYPE_KEY   KEY_INFO
        MB = 0x05,	//TYPE_MIX_BOTTOM   LIGHT_MIX_INFO
        MB_EQ = 0x06,	//均衡器图形
        MA = 0x07,	//TYPE_MIX_ATTACH  ATTACH_LIGHT_INFO
        MT = 0x08,	//TYPE_MIX_TOP   LIGHT_MIX_EXTEND
        ME = 0x09,	//TYPE_MIX_ENTER  LIGHT_MIX_INFO
        ME_SEQ = 0x0A,	//TYPE_MIX_ENTER  LIGHT_MIX_INFO
        MC = 0x0B,	//TYPE_MIX_CIRCLE   LIGHT_MIX_INFO
        BAT = 0xB1,  // 款控显示 电量 默认为0xff
        HOOK_OP = 0xE1,  // 拔出U盘
        HOOK_ED = 0xE2,  // 插入U盘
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

    public enum HEAD_CMD
    {
        /// <summary>
        /// The header byte picks the packet kind. FAST_CONN and MASTER_PROC go host to device, and
        /// HAND is only ever received.
        /// </summary>
        FAST_CONN = 0x02,   // (主->从)快速连接(发送:发送api,接收:不接收)
        HAND = 0x04,  // (从->主)固件主循环中读驱动状态（发送:不发送,接收:接收api）
        MASTER_PROC = 0x08,  // (主->从)照顾旧版固件的协议头（发送:发送api,接收:处理固件数据包）
    }
    public enum MASTER_PROC_CMD
    {
        BAT = 0xB1,  // 款控显示 电量 默认为0xff

        HOOK_OP = 0xE1,  // 拔出U盘
        HOOK_ED = 0xE2,  // 插入U盘
        DRIVER_OP = 0xF1,  // 驱动安装
        DRIVER_ED = 0xF2,  // 驱动安装结束
        FN_OP = 0xF3,  // Fn按下
        FN_ED = 0xF4,  // Fn松开

        PRE_PROG = 0xA1,	// 准备编程
        SAVE_END = 0xFE,
        FACTORY_RESET = 0xCC,  // 恢复出厂设置
        IAP_MODE = 0xDD, //维护模式
    }
    ////全局键值
    public enum DEV_INDEX : uint
    {
        /// <summary>
        /// Implicit values run DEV_MODE=2 through KEY_DELAY=9. ME_ARGB_SPEED and ME_SPREAD_SPEED
        /// are two bytes each (0x0A, 0x0C), and MT speeds are one byte each, so FN_MB_MODE lands at
        /// 0x11.
        /// </summary>
        PACK_HEAD = 0x00, MASTER,//固定包头0x55 master号
        DEV_MODE, KEY_MEM_NUM, BRIGHT ,LIGHT_MODE,MC_BRIGHT,MC_IS_SYNC,MULTIPLEX_CONFIG, KEY_DELAY,
        ME_ARGB_SPEED = 0x0A, ME_SPREAD_SPEED = 0x0C, MT_BREATH_SPEED = 0x0E, MT_GRADIENT_SPEED = 0x0F,
        FN_MB_MODE = 0x11, FN_MC_MODE = 0x13,
    };

    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD, MASTER, KEY_LAYER, KEY_LAYER1_ACTIVE, LAYER_KEY_ROW, LAYER_KEY_COL
    }

    ////全局键值
    public enum EXP_CFG
    {
        KEY_LAYER_CONFIG, DEV_CONFIG, Light_Speed_CONFIG, Light_Sync_CONFIG,
    }

    public enum DEV_KEY
    {
        DRIVER_INIT, MASTER_INIT,
        KEY, KEY_SEQ,
        MC, MB_EQ,
        MB, MA, MT, ME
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
    };

    public enum HAND_CMD_INDEX
    {
        HC_DEV_MODE = 0x02,
        HC_MC_BRIGHT = 0x03,
    };

    public enum INIT_INDEX
    {
        /// <summary>
        /// Pack counts take two bytes each (0x03, 0x05), and data begins at 0x08 after the
        /// last-pack-size field at 0x07.
        /// </summary>
        PACK_HEAD, MASTER, INIT_MODE, INIT_ALL_PACK_CNT = 0x03, INIT_CUR_PACK_CNT = 0x05, INIT_LAST_PACK_SIZE = 0x07,
        INIT_DATA = 0x08,
    }
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xC1,		// 读取从机1键值校验
        KEY_M2_CRC_INIT = 0xC2,		// 读取从机2键值校验
        KEY_M3_CRC_INIT = 0xC3,		// 读取从机3键值校验
        KEY_M4_CRC_INIT = 0xC4,		// 读取从机4键值校验
        ME_CRC_INIT = 0xC5,		// 读取从机33键值校验

        INIT_START = 0x00,  // 开始
        DEV_INFO = 0xF0,  // 设备信息
        DEV_INIT = 0x01,//固件版本等信息
        LAYER_KEY_INIT = 0x0C, // 单键层灯效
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
        ME_INIT = 0x08,  // 区域设置点位
        ME_SEQ_INIT = 0x0A,
        MC_INIT = 0x09,  // 圆环区
        MA_INIT = 0x0B,  // 激光
        INIT_END = 0xFE,  // 结束

        DRIVER_SLAVE_TEST = 0xEE,  // 驱动测试 用이
    }
    public enum KEY_MODE_CFG
    {
        NORMAL_MODE, COMBO_MODE, MACRO_MODE,
    }
    public enum LIGHT_MODE_CFG
    {
        BREATH, NORMALLY, GRADIENT,
    }
    public enum MB_EQ_MODE_CMD
    {
        CLASSICS = 0x00, COUNTRY, DIANCE,
        BASS, SOFT, POP, RAP, ROCK,
        LIVE, VOCAL, LOVE, RELAXATION, NONE,
    }
    public enum MB_EQ_MODE
    {
        USER_DEF = 0x00, SYSTEM_DEF,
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
    /// The field order follows DEV_INDEX. The two ushort speeds take two bytes each to match the
    /// 0x0A/0x0C offsets. Reordering fields changes the sequential layout.
    /// </summary>
    public struct DevCfg
    {
        //0x01 000:常电待机 001:supertest模式 010:待机干掉电常电 011:待机暴力干掉电常电
        //0x02 000:魔幻轮-单键呼吸会带电  001:魔幻轮-异色呼吸  010:魔幻轮-同色呼吸  011:魔幻轮-无电 012:OTHER
        public byte devMode, keyMemNum, bright,light_mode;
        public byte circleBright;      //圆环区亮度
        public byte circleSync;        //圆环区同步开关
        public byte multiPlexConfig;   //00: 普通模式(耗电较大), 01: 省电模式(耗电较小、暴力掉电)

        /// <summary>
        /// keyDelay spans 250 ms down to 8 ms.
        /// </summary>
        public byte keyDelay;          //width keep 4  250ms - 8ms
        public ushort meArgbSpeed;      //单键呼吸速度
        public ushort meSpreadSpeed;    //单键扩散速度
        public byte mtBreathSpeed;     //顶光呼吸速度
        public byte mtGradientSpeed;   //顶光渐变速度

        public byte syncActiveMode;    //00: null, 01:SUPER_MAGIC_LED_WHEEL, 10:NORMAL_MAGIC_LED_WHEEL 11:HW_DIFF_MAGIC_LED_WHEEL
        public byte nullA;             //0, none
    }
}
