/*
 * Defines the byte-level vocabulary of the serial link between host and keyboard firmware: command
 * codes, byte offsets inside each packet, and structs that hold the decoded settings. Every index
 * enum here that names PACK_HEAD puts it at offset 0 and MASTER at offset 1, so the command byte
 * from MASTER_CMD, INIT_CMD or HEAD_CMD sits at byte 1 and data starts at byte 2 or later. Each
 * page command enum uses 0x10 for OPEN and 0x1F for CLOSE, with page actions in between. Structs
 * such as DevCfg, MB_Eq and ModeKeyStruct list their fields in the same order as the matching
 * index enum. Only enums, structs and one interface are declared, so nothing here holds state.
 */
using System;

namespace RenraDex.Keyboard.SK108
{
    #region Enum Type

    #region 自定义模式： 接受上位机传输下来的录制信息
    /// <summary>
    /// Command codes for the custom-key recording page. ProgModePageCmd uses the same numbers but
    /// has no mouse-hook pair at 0x14 and 0x15.
    /// </summary>
    public enum ME_CustomPageCMD
    {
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
    #endregion

    #region 单键设置模式
    // 单个键灯的模式设置
    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,    // 跳转到单键模式
        SAVE = 0x11,   // 保存单键的模式
        CANCEL = 0x12,
        CLOSE = 0x1F,

    };

    // 单键模式按键按键数组
    public struct ME_KeyStruct
    {
        public byte locked;   // 锁定状态
        public byte mode;
        /// <summary>
        /// nullA and nullB carry no named setting. ME_INDEX puts IS_CUSTOM_RGB directly after MODE,
        /// so these two bytes have no slot in the single-key packet.
        /// </summary>
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;  // 是否为真彩色
        public byte r;    // 红色值
        public byte g;    // 绿色值
        public byte b;    // 蓝色值
        public ME_CustomStruct custom;
    }

    // Multi点按材质模式
    public enum ME_MODE_CMD
    {
        /// <summary>
        /// Values run 1 to 5: SINGLE 1, AREA 2, LAZER 3, RIPPLE 4, CUSTOM 5. MixEnterPageCmd's
        /// SINGLE through RIPPLE are 0x10 plus these values, giving 0x11 to 0x14.
        /// </summary>
        SINGLE = 1,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM,
    };

    public enum ME_OFFSET
    {
        /// <summary>
        /// ME_INDEX notes that a regular single-key packet is 12 bytes, the same number as this
        /// offset. The Pro96 namespace declares this enum with the same value.
        /// </summary>
        INIT_STRUCT_OFFSET = 12
    }
    #endregion

    #region 普通模式

    // 普通模式
    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,    // 跳转到普通模式
        SAVE = 0x11,   // 保存单键的模式
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }
    #endregion

    #region 关于本机
    /// <summary>
    /// The about page has only OPEN and CLOSE, with no actions between them.
    /// </summary>
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    #endregion
    #endregion

    #region 键灯数据结构体
    //键灯结构体
    /*  @param
     *  actived 灯状态：使能/屏蔽
     *  mode 模式：典约/呼吸/渐变
     *  struct me_light* self_light 模式细节设置
     */
    public struct MT_Led
    {
        /// <summary>
        /// actived and mode come first, then one RGB triple for each of two modes. MT_MODE_CMD also
        /// lists GRADIENT, which has no colour slot here.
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
    #endregion

    #region 键灯数据包
    // 库存模式键灯的灯光信息传输到下位机的指令ID
    //  0x01:常亮模式  0x02:合约模式  0x03:呼吸模式
    public enum MT_INDEX
    {              // 每个键灯由5位构成，分别是包头，指令，键列，键行，灯养状态，RGB值
        /// <summary>
        /// Byte offsets in a key-light packet run from 0 to 9, so one key's light takes ten bytes.
        /// The column byte comes before the row byte, as in ME_INDEX and SEQ_INDEX. KEY_PROG_INDEX
        /// and KEY_LAYER_CONFIG_INDEX use the opposite order.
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
    #endregion

    #region Multi点按材质模式
    //键灯模式设置
    public enum MT_MODE_CMD
    {
        /// <summary>
        /// MixTopPageCmd's NORMALLY, BREATH and GRADIENT are 0x10 plus these values, giving 0x11 to
        /// 0x13.
        /// </summary>
        NORMALLY = 0x01,
        BREATH = 0x02,
        GRADIENT = 0x03,
    }
    #endregion

    #region 混合灯效：键盘上半部分的灯光 Top
    // 混合灯效界面的所有指令
    public enum MixTopPageCmd
    {
        OPEN = 0x10,    // 0x10,0X00,混合灯效界面
        NORMALLY = 0x11,    // 0x11,0X01
        BREATH = 0x12,      // 0x12,0X02
        GRADIENT = 0x13,    // 0x13,0X03
        RESET = 0x1B,       // 菜单：0x1B,0X00
        SELECTOR_RETURN = 0x1C,     // 0x1C,0X00,选择键帽返回
        SUB_CLOSE = 0x1D,           // 0x1D:关闭子界面 
        SUB_CLOSE_OVER = 0x1E,      // 0x1E:子界面关闭完毕
        CLOSE = 0x1F,
    }
    #endregion
    #region 键灯模式未使用以下界面

    // 键灯常亮模式界面的所有指令
    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    #endregion

    #region KeyMod Struct
    //个人模式数据结构
    public struct ModeKeyStruct
    {
        /// <summary>
        /// Field order follows KEY_PROG_INDEX from KEY_TYPE at offset 6: type 6, row 7, column 8,
        /// mouse button 9, two-byte mouse X at 10, two-byte mouse Y at 12, wheel 14, mode 15 and
        /// interval from 16.
        /// </summary>
        public byte type;   // 标志着当前按键的功能类型 -- enum KEY_TYPE*_T
        public byte keyRow;   // 标志着当前按键的功能类型映射的键值 -- enum KEY_TYPE*_T
        public byte keyCol;       // 标志着当前按键的功能类型映射的键值 -- enum KEY_TYPE*_T
        #region Mouse
        public byte mouseButton;
        /// <summary>
        /// mouseX and mouseY are ushort, two bytes each, which matches DES_MOUSE_Y and
        /// DES_MOUSE_WHEEL each stepping by two in KEY_PROG_INDEX.
        /// </summary>
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        #endregion
        public byte mode;   // 标志着当前按键的功能类型映射的键值 -- enum KEY_TYPE*_T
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

    #region KeyLayer 层码设置
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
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

    #region 灯光变量
    /* 单按键灯光 包括Ripple单按键波纹灯效和Laser单按键光斑灯效 */
    //按键按灯效模式，初始化数据的结构体对应
    public struct MB_Eq
    {
        /// <summary>
        /// From stream_speed on, the fields follow FAST_CONN_CMD_INDEX: the two ushort speeds take
        /// offsets 5-6 and 7-8, spec_count is 9, main_gain is 10, and the six gains fill 11 to 16.
        /// </summary>
        public byte mode;   // MB_EqStruct 灯光模式
        public byte buttomMode;  // MB_EqStruct 灯光音乐来源,Speaker/MIC
        public ushort stream_speed; //MB_EqStruct 流动模式下的速度:  
        public ushort spec_speed;   //MB_EqStruct 灯光频谱跳动速度：6-80; 
        public byte spec_count;
        /// <summary>
        /// Gains are signed, so negative values are allowed. A gain of -1 has the byte pattern
        /// 0xFF.
        /// </summary>
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    };

    // EQ频谱界面的所有指令
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// SET_RECORD_DEVICE is 0x01, below OPEN, and TEST_ADD is 0xE0, above CLOSE, so this page's
        /// codes do not all lie between 0x10 and 0x1F.
        /// </summary>
        SET_RECORD_DEVICE = 0x01,   // 设置录音设备
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,
        TEST_ADD = 0xE0,
    }

    // 底部灯光常亮模式
    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    // 底部灯光呼吸模式
    public struct MB_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        /// <summary>
        /// speed1 is two bytes wide, the same width MB_INDEX gives SPEED1 (offsets 3 and 4).
        /// </summary>
        public ushort speed1;
    }

    // 底部灯光的速度设置
    public struct MB_Light
    {
        /// <summary>
        /// The two ushort speeds line up with MB_INDEX.SPEED1 at 3 and SPEED2 at 5. The colour
        /// fields of MB_Normally and MB_Breath line up with IS_CUSTOM_RGB at 7 and R, G, B at 8 to
        /// 10.
        /// </summary>
        public ushort speed1;
        public ushort speed2;
    }

    // 底部灯光模式
    public enum MB_MODE_CMD
    {
        /// <summary>
        /// Mode numbers run 1 to 9. MixButtomPageCmd does not follow this order: BREATH is mode
        /// 0x03 but page code 0x12, and NORMALLY is mode 0x02 but page code 0x15. Convert between
        /// the two by name, not by adding 0x10.
        /// </summary>
        EQ = 0x01,
        NORMALLY = 0x02,
        BREATH = 0x03,
        GRADIENT = 0x04,
        STREAM = 0x05,
        STAR = 0x06,
        ROLL = 0x07,
        RIPPLE = 0x08,
        WIND = 0x09,
    }

    /// <summary>
    /// Each bottom-light mode has its own page enum with only OPEN and CLOSE.
    /// </summary>
    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    #endregion

    #region 底部光环灯光变量
    // 底部光环常亮模式
    public struct MC_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    // 底部光环呼吸模式
    public struct MC_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    // 底部光环的速度设置
    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    // 底部光环模式
    public enum MC_MODE_CMD
    {
        /// <summary>
        /// Mode numbers run 1 to 9, but MixCirclePageCmd orders its codes differently. For example,
        /// APM_STREAM is mode 0x02 but page code 0x11, and APM_GRADIENT is mode 0x01 but page code
        /// 0x13.
        /// </summary>
        APM_GRADIENT = 0x01,
        APM_STREAM = 0x02,
        BREATH = 0x03,
        GRADIENT = 0x04,
        STREAM = 0x05,
        STAR = 0x06,
        NORMALLY = 0x07,
        BLINK = 0x08,
        APM_REPTILE = 0x09,
    }

    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    #endregion

    #region 附加灯光变量
    // 附加灯光模式
    public enum MA_MODE_CMD
    {
        /// <summary>
        /// RIPPLE is 1 and LASER is 2. MixAttachPageCmd's MA_RIPPLE and MA_LASER are 0x10 plus
        /// these, giving 0x11 and 0x12.
        /// </summary>
        RIPPLE = 0x01,
        LASER = 0x02,
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    #endregion

    #region 优化的层码
    public enum NaviPageCMD
    {
        /// <summary>
        /// Sub-page codes sit in 0x10 to 0x1F. FACTORY_RESET 0xCC and IAP_MODE 0xDD equal
        /// MASTER_CMD.FACTORY_RESET and MASTER_CMD.IAP_MODE.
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
        FACTORY_RESET = 0xCC,       // 恢复出厂设置    0xCC,0x00，0x00,0x00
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
        /// A two-dimensional array is a reference, so in a new or default MixTop this field is null
        /// until an array is assigned. Copying the struct shares the same array.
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

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,// 0x00

        /// <summary>
        /// DC, DC_PLUS and PWM sit above CLOSE at 0x21 to 0x23. They have no matching MB_MODE_CMD
        /// value and no MixButtom field.
        /// </summary>
        DC = 0x21,
        DC_PLUS = 0x22,
        PWM = 0x23,
    }

    // 底部灯光各模式的设置
    public struct MixButtom
    {
        /// <summary>
        /// mode and nullA come first, then one settings struct per mode. eq, normally and breath
        /// have their own types, and the other six reuse MB_Light's two speeds.
        /// </summary>
        public byte mode;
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

    #region 底部光环结构体
    // 底部光环各模式的设置
    public struct MixCircle
    {
        /// <summary>
        /// Same shape as MixButtom: mode and nullA, then a settings struct for each circle mode.
        /// </summary>
        public byte mode;
        public byte nullA;
        public MC_Breath breath;
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;
        public MC_Light apmStream;
        public MC_Normally normally;
        /// <summary>
        /// blink and apm_reptile reuse MC_Breath, so these modes carry a colour flag, RGB and one
        /// speed.
        /// </summary>
        public MC_Breath blink;
        public MC_Breath apm_reptile;
    }

    // 底部光环界面的所有指令
    public enum MixCirclePageCmd
    {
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

    #region 全键编程界面

    // 全键编程界面
    public enum FullKeyProgPageCmd
    {
        /// <summary>
        /// RESET, LOCK and SELECTOR_RETURN are 0x14 to 0x16 here but 0x1A to 0x1C in
        /// MixEnterPageCmd, so the same name has a different number on each page.
        /// </summary>
        OPEN = 0x10,        // "跳转到全键编程界面" 分发：0x10,0x00,0x00,...
        MOD = 0x11,         // "个性化模式数据"
        PROG = 0x12,        // "个人宏模式数据"
        MEDIA = 0x13,       // "多媒体模式数据"
        RESET = 0x14,       // "重置"
        LOCK = 0x15,        // "单键灯光状态"
        SELECTOR_RETURN = 0x16, // "键帽选择返回"
        IMPORT = 0x17,      // "导入"
        EXPORT = 0x18,      // "导出"
        SUB_CLOSE = 0x1D,   // 关闭子界面
        SUB_CLOSE_OVER = 0x1E,  // 子界面关闭完毕
        CLOSE = 0x1F,// 0x00
    }
    #endregion

    #region 全键编程结构体
    //键码结构体
    public struct FullKeyProgStruct
    {
        /// <summary>
        /// crcValue and allStep are four-byte uint values. The key grid after them is a reference
        /// that stays null in a default FullKeyProgStruct until an array is assigned; its note
        /// gives the size as 16 by 7.
        /// </summary>
        public uint crcValue;
        public uint allStep; // 个数
        // 整个键盘需要设置的按键
        public KeyStruct[,] key;  // key[16,7]
    };

    //按键结构体
    /*  @param
     *  mode 按键的模式：见KEY_MODE_T
     *  mod  见结构体MODE_KEY_T
     *  prog 灯光模式和灯光设置见LIGHT_MODE_T,灯光设置见结构体MB_Eq
     *  media 多媒体模式
     */
    public struct KeyStruct
    {
        public byte mode;       // 标志着当前键的编程模式 -- enum KEY_MODE_T
        public byte locked;     //  标志着当前键是否被用户锁定CF键可以锁定WASD、方向键，锁定后这些是无法使用的（IS 
        public ModeKeyStruct mod;   // 键编程模式数据结构体
        public ProgKeyStruct prog;        // 一个多级数据结构体 -- MACRO_EVENT_T[32]
        public MediaKeyStruct media;
    }
    #endregion

    #region 和底层交互的数组序列

    // 进入驱动发送的数据结构体
    public enum HEAD_CMD
    {
        /// <summary>
        /// The three head codes are single distinct bits: 0x02, 0x04 and 0x08. 0x02 is also
        /// MASTER_CMD.DEV and INIT_CMD.KEY_M1_INIT, so a raw byte only has meaning together with
        /// the enum its position uses.
        /// </summary>
        FAST_CONN = 0x02,       // 是否是快速连接设备
        HAND = 0x04,           // 驱动与固件初始化指令
        MASTER_PROC = 0x08    // 下位机进入成功，开始配置信息，可不管错误码，下位机自行处理错误
    }

    // 初始化驱动和所有配置文件结构的符号
    public enum INIT_CMD
    {
        // 0. START
        // 1. DEV_INFO
        // 2. DEV_INIT
        KEY_M1_CRC_INIT = 0xC1,       // 0xC1：接受上位机的按键层码
        KEY_M2_CRC_INIT = 0xC2,
        ME_CRC_INIT = 0xC5,         // 设备动态参数存储索引
        /// <summary>
        /// Values are not in step order: INIT_START is 0, DEV_INFO 0xF0, DEV_INIT 0x01 and
        /// LAYER_KEY_INIT 0x0C. Listing the enum by value (for example with Enum.GetValues)
        /// therefore does not follow the steps noted above.
        /// </summary>
        INIT_START = 0,
        DEV_INFO = 0xF0,            // 0xF0:下位机回复固件版本，先角码，后版本 FW0.1
        DEV_INIT = 0x01,            // 固件：设备信息和配置：主要配置多少个层
        // 3. LAYER_KEY_INIT
        LAYER_KEY_INIT = 0x0C,      // 每层对应的键值     
        KEY_M1_INIT = 0x02,         // 固件：0x02-0x03组合命令
        KEY_M1_SEQ_INIT = 0x03,     // 宏命令序列元数据
        KEY_M2_INIT = 0x04,         // 大容量存储，备份
        KEY_M2_SEQ_INIT = 0x05,     // 大容量存储

        // 4. 灯效初始化
        MB_INIT = 0x06,             //  底槽
        MT_INIT = 0x07,
        ME_INIT = 0x08,
        ME_SEQ_INIT = 0x0A,         // 大型单键灌装设置
        /// <summary>
        /// Some init codes equal MASTER_CMD codes (0x0A, 0x0C, 0x0D, 0xC1, 0xC2, 0xC5) and others
        /// do not. MC_INIT is 0x09, while MASTER_CMD.MC is 0x0B, which here is MA_INIT.
        /// </summary>
        MC_INIT = 0x09,             // 底部光环
        MA_INIT = 0x0B,             // 0x0B

        INDICATOR_INIT = 0x0D,
        INIT_END = 0xFE,                // 设备初始化结束码
        DRIVER_SLAVE_TEST = 0xEE
    }

    // 指令类型
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xC1,     // 按键层码数据校验对比
        KEY_M2_CRC = 0xC2,
        ME_CRC = 0xC5,
        // 下述3种指令可以用来作为链路层面的指令
        DRIVER_INIT = 0X00,     //  驱动初始化，包括层级数据，延时数据
        SLAVE_INIT = 0x01,      //  下位机初始化，下传灯光数据
        DEV = 0x02,             //  设备信息
        // 下级按键编程界面
        KEY_LAYER = 0x0C,       //  层级数据，按键数据；从驱动传递到下位机
        KEY = 0x03,
        KEY_SEQ = 0x04,         //  宏序列信息，从驱动传递到下位机，或者从下位机传递到驱动
        // 后面的指令都要配合DRVER_SET等待一个回应

        // 个人模式的转换
        MB = 0x05,              //  底槽灯光
        MB_EQ = 0x06,           //  EQ频谱设置
        MA = 0x07,              //  附加灯光：按键波纹和按键
        MT = 0x08,              //  键灯

        // 1. ME：单键高级设置
        ME = 0x09,
        ME_SEQ = 0x0A,          // 对应大型宏的灌装序列
        MC = 0x0B,              // 底部光环
        INDICATOR = 0x0D,      // 指示灯左上角一列共计5个的灯光控制0x0E

        // 2. 电池状态查询和反馈
        BAT = 0xB1,             // 无线电池电量电池    
        // 3. 功能模式:
        HOOK_OP = 0xE1,     // 数据来源键盘，钩子不使能
        HOOK_ED = 0xE2,

        DRIVER_OP = 0xF1,
        DRIVER_ED = 0xF2,
        FN_OP = 0xF3,       // 上位机发送到下位机后，上位机停止钩子功能：被动，转主动
        FN_ED = 0xF4,       // 上位机反馈FN接受并执行完毕的结果，然后再恢复钩子功能
        // 媒体键
        PLAY_NEXT = 0xF5,       // 播放下一曲
        PLAY_PREVIOUS = 0xF6,   // 播放上一曲
        PLAY_PAUSE = 0xF7,      // 播放或暂停

        /// <summary>
        /// SAVE_END has the same value, 0xFE, as INIT_CMD.INIT_END.
        /// </summary>
        SAVE_END = 0xFE,     // 对下位机的回复，码结束

        FACTORY_RESET = 0xCC,   // 实现按键层码/宏/快捷键的重置
        IAP_MODE = 0xDD         // 固件升级
    };

    // 下位机根据上位机的指令发送不同的灯光设置代码
    public enum LIGHT_INIT_CMD
    {
        /// <summary>
        /// These selectors start at 0x00, unlike MASTER_CMD's light codes (MB 0x05, MT 0x08, ME
        /// 0x09), so the two sets cannot be swapped for each other.
        /// </summary>
        MB_INIT_CMD = 0X00, // 底部灯光
        MT_INIT_CMD = 0X01, // 键灯
        ME_INIT_CMD = 0X02, // 单键灯光
        MEC_SEQ_INIT_CMD = 0x03, // 超大宏灌装
        EQ_INIT_CMD = 0X04  // EQ频谱
    }
    #endregion

    #region 数据包传输
    // 设备信息参数 - 各种全局参数，每一层的初始化情况
    public enum DEV_INDEX
    {
        PACK_HEAD = 0x00,               // 数据包头
        MASTER = DEV_INDEX.PACK_HEAD + 1,                  // 指令

        // 数据
        DEV_MODE = DEV_INDEX.MASTER + 1,     // 设备工作模式
        KEY_MEM_NUM = DEV_INDEX.DEV_MODE + 1,               // 按键宏的内存数量
        BRIGHT = DEV_INDEX.KEY_MEM_NUM + 1,                  // 设备亮度
        LIGHT_MODE = DEV_INDEX.BRIGHT + 1,                   // 小键灯效
        MC_BRIGHT = DEV_INDEX.LIGHT_MODE + 1,                // 底部光环亮度
        MC_IS_SYNC = DEV_INDEX.MC_BRIGHT + 1,                // 底部光环是否与其他灯效同步

        MULTIPLEX_CONFIG = DEV_INDEX.MC_IS_SYNC + 1,         // 多组配置
        KEY_DELAY = DEV_INDEX.MULTIPLEX_CONFIG + 1,          // 按键录制的延时功能

        /// <summary>
        /// ME_ARGB_SPEED is 10 and takes two bytes, so ME_SPREAD_SPEED is 12 and MT_BREATH_SPEED is
        /// 14. MT_GRADIENT_SPEED is 15, and adding two gives FN_MB_MODE 17 and FN_MC_MODE 19.
        /// </summary>
        ME_ARGB_SPEED = DEV_INDEX.KEY_DELAY + 1,            // 单键光效-ARGB速度
        ME_SPREAD_SPEED = DEV_INDEX.ME_ARGB_SPEED + 2,      // 单键光效-飞溅效果
        MT_BREATH_SPEED = DEV_INDEX.ME_SPREAD_SPEED + 2,    // 莱因石灯光的速度(灯光特效)
        MT_GRADIENT_SPEED = DEV_INDEX.MT_BREATH_SPEED + 1,  // 莱因石灯光的速度(个人设置)

        // 光效同步模式
        FN_MB_MODE = DEV_INDEX.MT_GRADIENT_SPEED + 2,       // 底部灯光
        FN_MC_MODE = DEV_INDEX.FN_MB_MODE + 2,               // 底部光环
    };

    // 设备信息的数据队列
    public struct DevCfg
    {
        /// <summary>
        /// Fields follow DEV_INDEX order from offset 2, with meArgbSpeed and meSpreadSpeed as the
        /// two-byte values. The struct ends with one syncActiveMode byte and nullA, where DEV_INDEX
        /// names FN_MB_MODE and FN_MC_MODE.
        /// </summary>
        public byte devMode;        // 设备工作模式
        public byte keyMemNum;      // 记录按键宏的个数
        public byte bright;         // 设备亮度
        public byte light_mode;     // 小键灯效
        public byte circleBright;   // 底部光环亮度
        public byte circleSync;     // 底部光环是否与其他灯效同步

        public byte multiPlexConfig;// 多组配置
        public byte keyDelay;       // 按键录制的延时功能

        public ushort meArgbSpeed;  // "单键光效-ARGB速度"
        public ushort meSpreadSpeed;    // "单键光效-飞溅效果"  
        public byte mtBreathSpeed;      // "莱因石灯光的速度"(灯光特效)
        public byte mtGradientSpeed;    // "莱因石灯光的速度"(个人设置)

        public byte syncActiveMode; // 光效同步模式
        public byte nullA;
    };

    // 层码数据包 - 记录键盘每一种功能模式的码
    // byte方式记录每个键的层码索引的情况
    public enum KEY_LAYER_CONFIG_INDEX
    {
        /// <summary>
        /// The data bytes are the layer count at 2, the first layer's active flag at 3, then row at
        /// 4 and column at 5.
        /// </summary>
        PACK_HEAD = 0x00,
        MASTER = PACK_HEAD + 1,

        // 数据
        KEY_LAYER = KEY_LAYER_CONFIG_INDEX.MASTER + 1,      // 层数
        KEY_LAYER1_ACTIVE = KEY_LAYER_CONFIG_INDEX.KEY_LAYER + 1, // 层被激活的情况(-1:未激活，0...fn,fn2...)
        LAYER_KEY_ROW = KEY_LAYER_CONFIG_INDEX.KEY_LAYER1_ACTIVE + 1,
        LAYER_KEY_COL = KEY_LAYER_CONFIG_INDEX.LAYER_KEY_ROW + 1
    }
    //层按键灯活动状态及键码
    public struct layer_key_t
    {
        /// <summary>
        /// row comes before col, the order KEY_LAYER_CONFIG_INDEX uses. nullA is the fourth byte
        /// and carries no named value.
        /// </summary>
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }

    // 层码校验数据包
    public enum CRC_INDEX
    {
        /// <summary>
        /// Both CRC offsets follow MASTER directly: the layer at 2, the value from 3.
        /// </summary>
        CRC_LAYER = 2,
        CRC_VALUE = 3,
    }

    // 键值对信息
    public enum KEY_PROG_INDEX
    {
        // 数据包头
        PACK_HEAD = 0x00,
        MASTER = PACK_HEAD + 1,

        /* 数据段 */
        KEY_CMD_TYPE = KEY_PROG_INDEX.MASTER + 1,    // 指出是后面哪些数据字节：0x01：键一般类型；0x02：键宏类型；
        /// <summary>
        /// KEY_ALL_STEP is fixed at 18, past KEY_HOT_INTERVAL at 16, and does not move if the
        /// fields before it change.
        /// </summary>
        KEY_ALL_STEP = 18,   // 是否合并下一数据包
        KEY_ROW = KEY_PROG_INDEX.KEY_CMD_TYPE + 1,      // 物理地址-行码
        KEY_COL = KEY_PROG_INDEX.KEY_ROW + 1,      // 物理地址-列码 
        KEY_MODE = KEY_PROG_INDEX.KEY_COL + 1,    // 按键一般数据类型
        KEY_TYPE = KEY_PROG_INDEX.KEY_MODE + 1,     // 目标键里的模式：出广模式，媒体模式，SGY模式/和KEY_MODE的区别？
        DES_ROW = KEY_PROG_INDEX.KEY_TYPE + 1,      // 映射行目标码
        DES_COL = KEY_PROG_INDEX.DES_ROW + 1,      // 映射列目标码
        DES_MOUSE_BUTTON = KEY_PROG_INDEX.DES_COL + 1,
        DES_MOUSE_X = KEY_PROG_INDEX.DES_MOUSE_BUTTON + 1,
        DES_MOUSE_Y = KEY_PROG_INDEX.DES_MOUSE_X + 2,
        DES_MOUSE_WHEEL = KEY_PROG_INDEX.DES_MOUSE_Y + 2,
        MODE = KEY_PROG_INDEX.DES_MOUSE_WHEEL + 1,    // 热键模式
        KEY_HOT_INTERVAL = KEY_PROG_INDEX.MODE + 1,   // 宏指令的延时指令，多少毫秒

        /* 宏序列数据段 */
        KEY_STEP = 6,           // 下一包连续的步数
        /// <summary>
        /// The macro fields KEY_STEP (6), KEY_IS_ROLL (8), PROG_NULL (9) and KEY_ROLL_DELAY (10)
        /// reuse offsets that KEY_TYPE through DES_MOUSE_X also name. The media fields MEIDA_BYTE
        /// to MEIDA_NULL reuse 6 to 9. These are overlapping views of the same bytes.
        /// </summary>
        KEY_IS_ROLL = 8,        // 宏后面是否有延时结构
        PROG_NULL = 9,          // 没有使用的位
        KEY_ROLL_DELAY = 10,    // 插入的指令后的延时指令，多少毫秒

        /* 多媒体数据段 */
        MEIDA_BYTE = 6,
        MEIDA_DATA = 7,
        MEIDA_UP_CLEAR = 8,
        MEIDA_NULL = 9,
    };

    // 个人模式灯光设置
    // 后续将代码封装,采用一个结构体,采用union支持各种模式下的存储
    public enum MB_INDEX
    {
        // 数据包头
        PACK_HEAD = 0x00,
        MASTER = PACK_HEAD + 1,

        MODE = MB_INDEX.MASTER + 1,  // 灯光的模式
        /// <summary>
        /// SPEED1 at 3 and SPEED2 at 5 are two bytes each, so IS_CUSTOM_RGB lands at 7 and R, G, B
        /// at 8, 9, 10.
        /// </summary>
        SPEED1 = MB_INDEX.MODE + 1,    // 不同模式下的速度
        SPEED2 = MB_INDEX.SPEED1 + 2,
        IS_CUSTOM_RGB = MB_INDEX.SPEED2 + 2,
        R = MB_INDEX.IS_CUSTOM_RGB + 1,
        G = MB_INDEX.R + 1,
        B = MB_INDEX.G + 1,

        // eq谱的模式是特殊的，所以为了复用，对字段进行了特殊处理
        EQ_MODE = MB_INDEX.IS_CUSTOM_RGB,   // eq谱工作模式
        /// <summary>
        /// For EQ the colour slots are reused: EQ_MODE is 7, EQ_BUTTOM_MODE 8, EQ_MAIN_GAIN 9 and
        /// EQ_SPEC_GAIN 10. EQ_BUTTOM_MODE and R are therefore the same value.
        /// </summary>
        EQ_BUTTOM_MODE = MB_INDEX.R,    // 灯光音乐来源,Speaker/MIC
        EQ_MAIN_GAIN = MB_INDEX.EQ_BUTTOM_MODE + 1,
        EQ_SPEC_GAIN = MB_INDEX.EQ_MAIN_GAIN + 1,
    };

    // 单键模式
    public enum ME_INDEX
    {
        // 数据包头
        PACK_HEAD = 0x00,
        MASTER = PACK_HEAD + 1,

        ME_CMD = MASTER + 1,  // 灯光的模式
        /// <summary>
        /// ME_ALL_STEP at 3 takes two bytes, so KEY_COL is 5, KEY_ROW 6, IS_LOCK 7, MODE 8,
        /// IS_CUSTOM_RGB 9, LED_R to LED_B 10 to 12, IS_ROLL 13 and ROLL_DELAY 14.
        /// </summary>
        ME_ALL_STEP = ME_INDEX.ME_CMD + 1,

        KEY_COL = ME_INDEX.ME_ALL_STEP + 2,
        KEY_ROW = KEY_COL + 1,
        IS_LOCK = KEY_ROW + 1,
        MODE = IS_LOCK + 1,
        IS_CUSTOM_RGB = MODE + 1,
        LED_R = IS_CUSTOM_RGB + 1,
        LED_G = LED_R + 1,
        LED_B = LED_G + 1,
        IS_ROLL = LED_B + 1,
        ROLL_DELAY = IS_ROLL + 1,

        // 常规数据包12字节，长度不对则上位机和固件重新分配ME_INIT_STRUCT 128字节
        STEP = 18,
    }

    // 单键灌装
    public enum SEQ_INDEX
    {
        // 数据包头
        PACK_HEAD = 0x00,
        MASTER = PACK_HEAD + 1,

        MODE = SEQ_INDEX.MASTER + 1,  // 灯光的模式
        /// <summary>
        /// ALL_PACK_CNT at 3 and CUR_PACK_NUM at 5 are two bytes each, so LAST_PACK_STEP is 7,
        /// KEY_COL 8 and KEY_ROW 9. INIT_INDEX uses the same header shape.
        /// </summary>
        ALL_PACK_CNT = SEQ_INDEX.MODE + 1,
        CUR_PACK_NUM = SEQ_INDEX.ALL_PACK_CNT + 2,
        LAST_PACK_STEP = SEQ_INDEX.CUR_PACK_NUM + 2,
        KEY_COL = SEQ_INDEX.LAST_PACK_STEP + 1,
        KEY_ROW = SEQ_INDEX.KEY_COL + 1,

        /// <summary>
        /// Step fields are fixed numbers rather than derived: ALL_STEP 10, STEP_INTERVAL 12,
        /// STEP_TYPE 16, then STEP_COL 17, STEP_ROW 18 and STEP_STATUS 19.
        /// </summary>
        ALL_STEP = 10,
        STEP_INTERVAL = 12,
        STEP_TYPE = 16,

        STEP_COL = 17,
        STEP_ROW = 18,
        /// <summary>
        /// STEP_MOUSE and STEP_COL are both 17. C# allows this, but Enum.ToString on 17 may return
        /// either name, and one switch cannot have case labels for both.
        /// </summary>
        STEP_MOUSE = 17,
        STEP_STATUS = 19,
    }

    // 底部光环
    public enum MC_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = PACK_HEAD + 1,

        /// <summary>
        /// MODE is MASTER plus two, so offset 2 is skipped and every field sits one byte later than
        /// in MA_INDEX: MODE 3, SPEED1 4, SPEED2 6, IS_CUSTOM_RGB 8, and R, G, B 9 to 11.
        /// </summary>
        MODE = MC_INDEX.MASTER + 2,  // 灯光的模式
        SPEED1 = MC_INDEX.MODE + 1,    // 不同模式下的速度
        SPEED2 = MC_INDEX.SPEED1 + 2,//长度2
        IS_CUSTOM_RGB = MC_INDEX.SPEED2 + 2,
        R = MC_INDEX.IS_CUSTOM_RGB + 1,
        G = MC_INDEX.R + 1,
        B = MC_INDEX.G + 1,
    };

    // 附加灯光
    public enum MA_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = PACK_HEAD + 1,

        /// <summary>
        /// MODE through B have the same offsets as MB_INDEX: 2, 3, 5, 7, 8, 9, 10.
        /// </summary>
        MODE = MA_INDEX.MASTER + 1,  // 灯光的模式
        SPEED1 = MA_INDEX.MODE + 1,    // 不同模式下的速度
        SPEED2 = MA_INDEX.SPEED1 + 2,//长度2
        IS_CUSTOM_RGB = MA_INDEX.SPEED2 + 2,
        R = MA_INDEX.IS_CUSTOM_RGB + 1,
        G = MA_INDEX.R + 1,
        B = MA_INDEX.G + 1,
    };

    // 指示灯索引
    public enum INDICATOR_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = PACK_HEAD + 1,

        /// <summary>
        /// Offsets 2 to 7 hold the lamp index, active flag, mode, then R, G, B.
        /// </summary>
        INDEX = MASTER + 1,
        ACTIVE = INDEX + 1,
        MODE = ACTIVE + 1,
        R = MODE + 1,
        G = R + 1,
        B = G + 1,
    }

    public struct indicator_led_t
    {
        public byte nullA;  // 构成数组单元起始位必须为0x00
        public byte r;
        public byte g;
        public byte b;
    }
    public struct indicator_t
    {
        /// <summary>
        /// led is an array reference that stays null in a default indicator_t. Its note gives five
        /// lamps.
        /// </summary>
        public indicator_led_t[] led; //[5]
    }

    // 从下位机传过来的一些设备信息，指令和数据都是byte类型
    public enum BAT_CMD_INDEX
    {
        /// <summary>
        /// The battery level is the byte right after MASTER.
        /// </summary>
        BAT_LEVEL = 2,
    }

    public enum INIT_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = PACK_HEAD + 1,

        /// <summary>
        /// Counts at 3 and 5 take two bytes each, INIT_LAST_PACK_SIZE is 7, and the payload starts
        /// at INIT_DATA, offset 8.
        /// </summary>
        INIT_MODE = MASTER + 1,  // 当前初始化的哪一层
        INIT_ALL_PACK_CNT = INIT_MODE + 1,
        INIT_CUR_PACK_CNT = INIT_ALL_PACK_CNT + 2,
        INIT_LAST_PACK_SIZE = INIT_CUR_PACK_CNT + 2,
        INIT_DATA = INIT_LAST_PACK_SIZE + 1,
    }

    // UI页面按键映射关系的重置结构体，每个界面一个界面组的重置
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8
    }

    // 驱动的硬件参数信息
    public enum power_mode_t
    {
        /// <summary>
        /// HIGH_POWER_MODE 0x00 and LOW_POWER_MODE 0x10 differ only in bit 0x10, which
        /// POWER_MODE_BIT names with the same value. POWER_INVALID, 240 or 0xF0, has that bit set
        /// as well.
        /// </summary>
        POWER_INVALID = 240,        // 非法位
        HIGH_POWER_MODE = 0x00,     // 高功耗模式
        LOW_POWER_MODE = 0x10,      // 低功耗模式
        POWER_MODE_BIT = 0x10,      // 功耗转换为功能
    };

    public enum conn_mode_t
    {
        /// <summary>
        /// USB_MODE is 15, 0x0F, while the two wireless modes are 0 and 1.
        /// </summary>
        USB_MODE = 15,  // USB有线连接键盘
        BLE_MODE1 = 0,  // USB转2.4G
        BLE_MODE2 = 1   // 蓝牙连接
    }

    // 快速连接设备的信息
    public enum FAST_CONN_CMD_INDEX
    {
        /// <summary>
        /// The speeds at 5 and 7 take two bytes each. FC_EQ_SPEC_GAIN at 11 starts six gain bytes,
        /// 11 to 16, one for each spec_gain in MB_Eq, which puts FC_LIGHT_SYNC_ACTIVE at 17.
        /// </summary>
        FC_DEV_MODE = 2,            // 设备的工作模式
        FC_MB_ACTIVE = 3,           // 底槽灯光
        FC_MB_MODE = 4,             // EQ频谱模式的四种模式
        FC_EQ_STREAM_SPEED = 5,     // EQ模式的下面两种模式：每个频值的宽度和速度
        FC_EQ_SPEC_SPEED = 7,       // 饱图的速度和每次拉伸的步长
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN = 10,       // EQ的增益
        FC_EQ_SPEC_GAIN = 11,
        FC_LIGHT_SYNC_ACTIVE = 17,  // 下一位标志字段不用，跳过，共12个字节    
        FC_ROM_VERSION = 18         // 保存固件的版本
    }
    #endregion

    #region ISoundPlayer Gif Music
    /// <summary>
    /// Extends INotifyPropertyChanged, so callers can subscribe to PropertyChanged. Through this
    /// interface, IsPlaying is read-only.
    /// </summary>
    public interface ISoundPlayer : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }
    #endregion
}
