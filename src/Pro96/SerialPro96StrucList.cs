namespace RenraDex.Keyboard.Pro96
{
    #region Enum Type
    // 自定义模式
    public enum ME_CustomPageCMD {
        /// <summary>
        /// Page command codes share one pattern: 0x10 opens a page and 0x1F closes it, with
        /// page-specific actions between them. Only the low byte range is used, so a new code must
        /// not clash with another member of the same page.
        /// </summary>
        OPEN = 0x10,                    // "跳转到自定义模式"  0x11,0x00,0x00(休眠时间)    long[2]
        SAVE = 0x11,                    // "保存自定义按键"    struct(右奇怪键)
        RECORD = 0x12,                  // "暂存自定义按键"    struct(计时器)             ushort[2]
        COMPLETE = 0x13,                // "录制完成"
        MOUSE_HOOK_PAUSE = 0x14,        // "鼠标钩子暂停"
        MOUSE_HOOK_RESUME = 0x15,       // "鼠标钩子恢复"
        APPLY_DELAY = 0x16,             // "延时录制"        0x00,0x00,0x00(延时时间)
        CANCEL_DELAY = 0x17,            // "取消录制"
        CLOSE = 0x1F,
    };

    // 单键设置
    public enum ME_INDEX
    {
        /// <summary>
        /// The byte offsets below are positions inside one packet. PACK_HEAD and MASTER always take
        /// bytes 0 and 1, and the payload starts at byte 2.
        /// </summary>
        PACK_HEAD = 0x00,   // 数据包头
        MASTER = 0x01,   // 指令
        ME_CMD = 0x02,
        /// <summary>
        /// ME_ALL_STEP takes two bytes (3 and 4), so the key coordinates start at 0x05 instead of
        /// 0x04.
        /// </summary>
        ME_ALL_STEP = 0x03,
        KEY_COL = 0x05,   // 键值
        KEY_ROW = KEY_COL + 1,
        IS_LOCK = KEY_ROW + 1, // 锁定状态
        MODE = IS_LOCK + 1,
        IS_CUSTOM_RGB = MODE + 1,  // 是否真彩色
        LED_R = IS_CUSTOM_RGB + 1,
        LED_G = LED_R + 1,
        LED_B = LED_G + 1,
        IS_ROLL = LED_B + 1,
        ROLL_DELAY = IS_ROLL + 1,
        /// <summary>
        /// STEP is a fixed offset rather than a chained one. The chain ends at ROLL_DELAY = 14, and
        /// step data begins at 18.
        /// </summary>
        STEP = 18,  // 步数
    }

    public enum ME_OFFSET
    {
        /// <summary>
        /// This matches ME_OFFSET in the SK108 namespace; the two copies must change together.
        /// </summary>
        INIT_STRUCT_OFFSET = 12
    }

    // 单键模式按键按键数组
    public struct ME_KeyStruct
    {
        public byte locked;   // 锁定状态
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;  // 是否为真彩色
        public byte r;    // 红色值
        public byte g;    // 绿色值
        public byte b;    // 蓝色值
        /// <summary>
        /// ME_CustomStruct is declared with Pro96's key types (Pro96Keys.cs).
        /// </summary>
        public ME_CustomStruct custom;
    }

    // 单个键灯的模式设置
    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,    // 跳转到单键模式
        SAVE = 0x11,   // 保存单键的模式
        CANCEL = 0x12,
        CLOSE = 0x1F,

    };

    // 普通模式
    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,    // 跳转到普通模式
        SAVE = 0x11,   // 保存单键的模式
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }


    // Multi点按材质模式
    public enum ME_MODE_CMD
    {
        /// <summary>
        /// The values are 1 to 5 in order, starting at 1 rather than 0, so a zero byte never
        /// matches a mode.
        /// </summary>
        SINGLE = 1,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM,
    };
    #endregion

    //键灯结构体
    /*  @param
     *  actived 灯状态：使能/屏蔽
     *  mode 模式：典约/呼吸/渐变
     *  struct me_light* self_light 模式细节设置
     */
    public struct MT_Led
    {
        /// <summary>
        /// Each key light keeps one colour set per mode, and mode picks which one is active.
        /// </summary>
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    };

    //键灯Normal模式设置结构图 
    /*  @param
     *  r 灯颜色 红色
     *  g 灯颜色 绿色
     *  b 灯颜色 蓝色
     */
    public struct MT_Light
    {
        public byte r;
        public byte g;
        public byte b;
    };

    // 库存模式键灯的灯光信息传输到下位机的指令ID
    //  0x01:常亮模式  0x02:合约模式  0x03:呼吸模式
    public enum MT_INDEX
    {              // 每个键灯由5位构成，分别是包头，指令，键列，键行，灯养状态，RGB值
        /// <summary>
        /// The offsets run 0 to 9, one byte each: head, command, column, row, region, active flag,
        /// mode, then R, G and B at 7, 8 and 9.
        /// </summary>
        PACK_HEAD = 0x00,
        MASTER = 0x01,
        COL = 0x02,
        ROW = 0x03,
        REGION = 0x04,
        ACTIVE = 0x05,
        MODE = 0x06,
        R = 0x07,
        G = 0x08,
        B = 0x09,
    }

    //键灯模式设置
        public enum MT_MODE_CMD
    {
        /// <summary>
        /// These three values are what the MT_INDEX.MODE byte carries.
        /// </summary>
        NORMALLY = 0x01,
        BREATH = 0x02,
        GRADIENT = 0x03,
    }

    // 混合灯效界面的所有指令
    public enum MixTopPageCmd
    {
        OPEN = 0x10,    // 0x10,0X00,混合灯效界面
        NORMALLY = 0x11,    // 0x11,0X01
        BREATH = 0x12,      // 0x12,0X02
        GRADIENT = 0x13,    // 0x13,0X03
        /// <summary>
        /// These codes skip 0x14 to 0x1A and resume at 0x1B. The sub-page codes 0x1D and 0x1E are
        /// shared with the other mixed-lighting pages.
        /// </summary>
        RESET = 0x1B,       // 菜单：0x1B,0X00
        SELECTOR_RETURN = 0x1C,     // 0x1C,0X00,选择键帽返回
        SUB_CLOSE = 0x1D,           // 0x1D:关闭子界面 
        SUB_CLOSE_OVER = 0x1E,      // 0x1E:子界面关闭完毕
        CLOSE = 0x1F,
    }

    /* 键灯模式未使用以下界面  */
    // 键灯常亮模式界面的所有指令
    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }


    #region KeyMod Struct
    //个人模式数据结构
    public struct ModeKeyStruct
    {
        public byte type;   // 标志着当前按键的功能类型 -- enum KEY_TYPE*_T
        /// <summary>
        /// The field order here is row then column. The packet layouts in this file put the column
        /// before the row, so copy the fields by name, not by position.
        /// </summary>
        public byte keyRow;   // 标志着当前按键的功能类型映射的键值 -- enum KEY_TYPE*_T
        public byte keyCol;       // 标志着当前按键的功能类型映射的键值 -- enum KEY_TYPE*_T
        #region Mouse
        public byte mouseButton;
        /// <summary>
        /// The mouse fields are 16-bit, matching the two-byte mouse X and Y slots in the key
        /// packet.
        /// </summary>
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        #endregion
        public byte mode;   // 标志着当前按键的功能类型映射的键值 -- enum KEY_TYPE*_T
        /// <summary>
        /// Delay value paired with mode. In the key packet it sits at KEY_HOT_INTERVAL.
        /// </summary>
        public ushort interval;
    };

    // 个人模式设置
    public enum ModModePageCmd
    {
        OPEN = 0x10,    // 跳转到个人模式
        SAVE = 0x11,   // 保存单键的模式
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    #endregion

    #region MediaMod 多媒体模式
    // 多媒体模式设置
    public enum MediaModePageCmd
    {
        OPEN = 0x10,    // 跳转到多媒体模式
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }
    #endregion

    #region ProgMod 录制宏模式
    // 单键录制模式
    public enum ProgModePageCmd
    {
        OPEN = 0x10,    // "跳转到单键录制模式"  
        SAVE = 0x11,   // "保存单键录制内容"
        RECORD = 0x12,   // "暂存单键录制内容"
        COMPLETE = 0x13,   // "录制完成"
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F,

    }
    #endregion

    #region 优化的层码
    public enum NaviPageCMD
    {
        /// <summary>
        /// NULL (0x00) lies outside the 0x10 to 0x1F page range. The high codes 0xCC, 0xDD and 0xFD
        /// to 0xFF are standalone actions, not sub-pages.
        /// </summary>
        NULL = 0x00,
        OPEN = 0x10,            // 打开到导航界面
        KEY_PROG = 0x11,        // 编辑单个键的模式
        MIX_BUTTOM = 0x12,      // 编辑混合灯效的底槽灯光
        MIX_ATTACH = 0x13,      // 编辑附加灯光
        MIX_TOP = 0x14,         // 编辑混合灯效的键帽键灯
        MIX_ENTER = 0x15,       // 编辑混合灯效的入场动画
        MIX_CIRCLE = 0x16,      // 编辑混合灯效的底部光环
        SUB_CLOSE = 0x1D,       // 子级页面关闭
        SUB_CLOSE_OVER = 0x1E,  // 子界面关闭完毕
        CLOSE = 0x1F,
        /// <summary>
        /// Same value as MASTER_CMD.FACTORY_RESET in SK108.
        /// </summary>
        FACTORY_RESET = 0xCC,       // 恢复出厂设置    0xCC,0x00，0x00,0x00
        /// <summary>
        /// Same value as MASTER_CMD.IAP_MODE in SK108.
        /// </summary>
        IAP_MODE = 0xDD,            // 进入IAP升级程序  0xDD,0x00,0x00,0x00
        LANGUAGE = 0xFD,            // 跳转到语言
        ABOUT = 0xFE,               // 跳转到关于本机
        TEST = 0xFF                 // 跳转到自检界面
    }
    #endregion

    #region 混合灯光：键盘上半部分的灯光 Top
    public struct MixTop
    {
        /// <summary>
        /// This is a reference-type field. It is null until it is assigned, and copying a MixTop
        /// copies the reference, not the array, so copies share the same key lights.
        /// </summary>
        public MT_Led[,] led;
    }



    #endregion

    #region 混合灯效：Enter界面
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,    // "跳转到Enter界面"   0x10,0x00,0x00,...
        SINGLE = 0x11,      // 单键模式     ...
        AREA = 0x12,        // 区域模式
        LAZER = 0x13,      // 光斑模式
        RIPPLE = 0x14,      // 波文模式
        PROG = 0x15,        // 跳转到宏设置界面
        RESET = 0x1A,         // 菜单
        LOCK = 0x1B,       // 数据结构
        SELECTOR_RETURN = 0x1C,     // 选择键帽返回
        SUB_CLOSE = 0x1D,           // 关闭子界面  0x1D（子）
        SUB_CLOSE_OVER = 0x1E,      // 子界面关闭完毕 0x1E(子)
        CLOSE = 0x1F,
    }
    #endregion

    #region 底部灯光结构体
    // 底部灯光
    public enum MixButtomPageCmd
    {
        OPEN = 0x10,        // "跳转到光效混合界面"    0x10,0x00,0x00,...
        MB_EQ = 0x11,       // "底部-频谱模式"
        MB_BREATH = 0x12,   // "底部-呼吸模式"
        MB_STREAM = 0x13,   // "底部-流光模式"
        MB_STAR = 0x14,     // "底部-星火模式"
        MB_NORMALLY = 0x15, // "底部-常亮模式"
        MB_GRADIENT = 0x16, // "底部-渐变模式"
        MB_ROLL = 0x17,     // "底部-滚动模式"
        MB_RIPPLE = 0x18,   // "底部-波纹模式"
        MB_WIND = 0x19,     // "底部-微风模式"

        /// <summary>
        /// There is no command in the 0x1A to 0x1C range on this page, unlike MixTopPageCmd and
        /// MixEnterPageCmd.
        /// </summary>
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,// 0x00
    }

    // 底部灯光各模式的设置
    public struct MixButtom
    {
        public byte mode;
        /// <summary>
        /// nullA is a padding byte after mode, so the mode settings that follow start at an even
        /// offset.
        /// </summary>
        public byte nullA;
        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient;
        public MB_Light stream;
        public MB_Light star;
        public MB_Light roll;
        public MB_Light ripple;
        public MB_Light wind;
    }
    #endregion

    #region 附加灯光：Ripple光波和Laser光斑
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,        // "跳转到附加灯光界面"   0x10,0x00,0x00,...
        MA_RIPPLE = 0x11,   // "打开光波"
        MA_LASER = 0x12,    // "打开光斑"

        SUB_CLOSE = 0x1D,   // 关闭子界面
        SUB_CLOSE_OVER = 0x1E,      // 子界面关闭完毕
        CLOSE = 0x1F,// 0x00
    }

    #endregion

    #region 底部光环
    // 底部光环各模式的设置
    public struct MixCircle
    {
        public byte mode;
        public byte nullA;
        public MC_Breath breath;
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;
        public MC_Light apmStream;
        public MC_Normally normally;
        public MC_Breath blink;
        public MC_Breath apm_reptile;
    }

    // 底部光环界面的所有指令
    public enum MixCirclePageCmd
    {
        /// <summary>
        /// The order of these codes differs from the MC_MODE_CMD values. For example, MC_APM_STREAM
        /// is 0x11 here, but APM_STREAM is 0x02 there, so do not derive one from the other by
        /// offset.
        /// </summary>
        OPEN = 0x10,
        MC_APM_STREAM = 0x11,
        MC_STREAM = 0x12,
        MC_APM_GRADIENT = 0x13,
        MC_BREATH = 0x14,
        MC_GRADIENT = 0x15,
        MC_STAR = 0x16,
        MC_NORMALLY = 0x17,
        MC_BLINK = 0x18,
        MC_APM_REPTILE = 0x19,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    #endregion

    #region 数据包传输
    // 单键灌装
    public enum SEQ_INDEX
    {
        // 数据包头
        PACK_HEAD = 0x00,
        /// <summary>
        /// Offsets: MODE = 2, ALL_PACK_CNT = 3 (2 bytes), CUR_PACK_NUM = 5 (2 bytes),
        /// LAST_PACK_STEP = 7, KEY_COL = 8, KEY_ROW = 9.
        /// </summary>
        MASTER = PACK_HEAD + 1,

        MODE = SEQ_INDEX.MASTER + 1,  // 灯光的模式
        ALL_PACK_CNT = SEQ_INDEX.MODE + 1,
        CUR_PACK_NUM = SEQ_INDEX.ALL_PACK_CNT + 2,
        LAST_PACK_STEP = SEQ_INDEX.CUR_PACK_NUM + 2,
        KEY_COL = SEQ_INDEX.LAST_PACK_STEP + 1,
        KEY_ROW = SEQ_INDEX.KEY_COL + 1,

        /// <summary>
        /// The step fields use fixed offsets after KEY_ROW = 9: ALL_STEP is at 10, STEP_INTERVAL at
        /// 12, and STEP_TYPE at 16.
        /// </summary>
        ALL_STEP = 10,
        STEP_INTERVAL = 12,
        STEP_TYPE = 16,

        STEP_COL = 17,
        STEP_ROW = 18,
        /// <summary>
        /// STEP_MOUSE has the same offset as STEP_COL. Byte 17 is read as a key column or as mouse
        /// data depending on STEP_TYPE.
        /// </summary>
        STEP_MOUSE = 17,
        STEP_STATUS = 19,
    }

    //层按键灯活动状态及键码
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }

    // 驱动的硬件参数信息
    public enum power_mode_t
    {
        /// <summary>
        /// 240 is 0xF0, which has no overlap with the 0x10 bit, so it can never be mistaken for
        /// either power mode.
        /// </summary>
        POWER_INVALID = 240,        // 非法位
        HIGH_POWER_MODE = 0x00,     // 高功耗模式
        LOW_POWER_MODE = 0x10,      // 低功耗模式
        /// <summary>
        /// LOW_POWER_MODE and POWER_MODE_BIT share the value 0x10, so Enum.ToString and
        /// Enum.GetName may report either name. HIGH_POWER_MODE is the state with that bit clear.
        /// </summary>
        POWER_MODE_BIT = 0x10,      // 功耗转换为功能
    };

    public enum conn_mode_t
    {
        /// <summary>
        /// The values are not in sequence. USB is 15, while the two wireless modes are 0 and 1, so
        /// code must compare these values directly instead of treating them as a range.
        /// </summary>
        USB_MODE = 15,  // USB有线连接键盘
        BLE_MODE1 = 0,  // USB转2.4G
        BLE_MODE2 = 1   // 蓝牙连接
    }
    #endregion
}
