using Microsoft.Win32;
using System;
using System.Security;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace RenraDex.Keyboard.YU65
{
    /// <summary>
    /// 指令包索引表
    /// </summary>
    /// <description>2022/9/16 硬件指令包定义文档(BFCHIP 2102)  严格按照此指令格式 设备接收与发送都使用此结构 未被使用的区域用 “0xFF” 填充</description>
    public enum MC_INDEX
    {
        PACK_HEAD = 0x00,                   //包头: 0x5A
        MASTER,                             //主控 固定: 0x38
        /// <summary>
        /// Index 2 is skipped, so MODE sits at byte 3, after the head byte 0x5A and the fixed
        /// master byte 0x38.
        /// </summary>
        MODE = 3,                           //灯效类型
        /// <summary>
        /// SPEED1 takes bytes 4 and 5 and SPEED2 takes bytes 6 and 7, so each speed occupies two
        /// bytes, matching the UInt16 speed fields of MC_Light.
        /// </summary>
        SPEED1,                             //速度1
        SPEED2 = 6,                         //速度2
        /// <summary>
        /// With SPEED2 ending at byte 7, the custom-RGB flag is at 8 and R, G, B follow at 9, 10,
        /// 11.
        /// </summary>
        IS_CUSTOM_RGB = 8,                  //是否自定义RGB
        R,
        G,
        B
    }

    /// <summary>
    /// 功能切换模式子命令 MC_MODE_CMD 枚举
    /// </summary>
    public enum MC_MODE_CMD : int
    {
        /// <summary>
        /// 全彩下的子模式
        /// </summary>
        APM_GRADIENT = 1,                   //全彩渐变
        /// <summary>
        /// The values number on from 1, so APM_STREAM is 2, BREATH restarts the run at 3, and HORSE
        /// ends it at 13.
        /// </summary>
        APM_STREAM,                         //全彩流光
        /// <summary>
        /// 单色下的子模式
        /// </summary>
        BREATH = 3,                         //均匀呼吸
        GRADIENT,                           //逐键渐变
        STREAM,                             //预览流光(当前固定为预览流光效果)
        STAR,                               //星光效果
        NORMALLY,                           //普通恒亮
        BLINK,                              //警示闪烁
        APM_REPTILE,                        //全彩游走
        TIMER,                              //背光计时
        BUMP,                               //响应模式
        LAZER,                              //心电跳动
        HORSE,                              //走马灯光
    }

    #region 各功能 OLED子菜单枚举指令
    /// <summary>
    /// //灯光设置:突发光束子菜单
    /// </summary>
    public enum MC_BumpPageCmd : int
    {
        /// <summary>
        /// Every lighting sub-menu enum below uses the same pair, 0x10 to open and 0x1F to close,
        /// so the byte alone does not say which menu is meant.
        /// </summary>
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 灯光设置:心电跳动子菜单
    /// </summary>
    public enum MC_LazerPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 灯光设置:走马灯光子菜单
    /// </summary>
    public enum MC_HorsePageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 灯光设置:流光溢彩子菜单
    /// </summary>
    public enum MC_StreamPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 灯光设置:背光计时子菜单
    /// </summary>
    public enum MC_TimerPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 灯光设置:警示闪烁子菜单
    /// </summary>
    public enum MC_BlinkPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 灯光设置:渐变炫彩子菜单
    /// </summary>
    public enum MC_GradientPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 灯光设置:双色常亮子菜单
    /// </summary>
    public enum MC_NormallyPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 灯光设置:星光棱动子菜单
    /// </summary>
    public enum MC_StarPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 灯光设置:多彩呼吸子菜单
    /// </summary>
    public enum MC_BreathPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    #endregion

    /// <summary>
    /// RGB模块灯光结构体
    /// </summary>
    public struct MC_Light
    {
        /// <summary>
        /// The bytes follow the MC_INDEX order from IS_CUSTOM_RGB through B, and the two speeds are
        /// 16-bit to match the two-byte speed slots.
        /// </summary>
        public byte isCustomRGB;        //是否自定义RGB色
        public byte r;
        public byte g;
        public byte b;
        public UInt16 speed1;
        public UInt16 speed2;
    }

    #region 自定义灯光枚举指令
    /// <summary>
    /// 逐键补光 => 指令
    /// </summary>
    /// <description>2021/9/20 逐键补光 指令定义</description>
    /// <summary>
    /// 单键子菜单枚举指令
    /// </summary>
    public enum ME_SinglePageCMD : int
    {
        OPEN = 0x10,
        /// <summary>
        /// SAVE and CANCEL take the values 0x11 and 0x12, counting on from OPEN.
        /// </summary>
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 区域子菜单枚举指令
    /// </summary>
    public enum ME_NormalPageCMD : int
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 自定义子菜单轮巡+轮巡延时枚举指令
    /// </summary>
    public enum ME_CustomPageCMD : int
    {
        OPEN = 0x10,
        SAVE,
        /// <summary>
        /// The values count on from 0x10: RECORD is 0x12, COMPLETE 0x13, the two hook commands 0x14
        /// and 0x15, and APPLY_DELAY and CANCEL_DELAY 0x16 and 0x17.
        /// </summary>
        RECORD,
        COMPLETE,
        MOUSE_HOOK_PAUSE,       //子菜单为记录模式时，鼠标钩子暂停
        MOUSE_HOOK_RESUME,      //子菜单退出记录模式时，鼠标钩子开始
        APPLY_DELAY,            //子菜单轮巡延时应用
        CANCEL_DELAY,           //子菜单取消轮巡延时值
        CLOSE = 0x1F
    }
    #endregion

    /// <summary>
    /// 逐键补光指令包索引表
    /// </summary>
    /// <description>2022/9/16 硬件指令包定义文档(BFCHIP 2102)  严格按照此指令格式 设备接收与发送都使用此结构 未被使用的区域用 “0xFF” 填充</description>
    public enum ME_INDEX : int
    {
        PACK_HEAD = 0x00,                   //包头: 0x5A
        MASTER,                             //主控 固定: 0x38
        ME_CMD,                             //键盘逐键补光菜单命令
        /// <summary>
        /// ME_ALL_STEP takes bytes 3 and 4 as a 16-bit value, which is why KEY_COL is pinned at
        /// 0x05.
        /// </summary>
        ME_ALL_STEP,                        //键盘组设置之前会读取键盘组存储的长度 拆分字节之后保存单键的内存索引(16BIT) 例如第一键保存在：0x0A,0x0B
        KEY_COL = 0x05,                     //列
        KEY_ROW,                            //行
        IS_LOCK,                            //锁定
        MODE,                               //灯效 1单键模式 2区域模式 3激光模式 4涟漪模式 5自定义模式(枚举定义 ME_MODE_CMD)
        IS_CUSTOM_RGB,                      //自定义RGB色 0 不启用 1 启用
        LED_R,
        LED_G,
        LED_B,
        IS_ROLL,                            //轮巡使能 0 不启用 1.启用
        /// <summary>
        /// Per its own comment, the value is in milliseconds, so 1000 means one second and the
        /// range runs from 0 to 9990.
        /// </summary>
        ROLL_DELAY,                         //轮巡延时 0=0ms 1000等于1S 轮巡延时范围0-9990
        /// <summary>
        /// ROLL_DELAY is at 0x0E, and STEP is pinned at 0x12, which leaves four bytes (0x0E to
        /// 0x11) for the delay.
        /// </summary>
        STEP = 0x12                         //键盘按键轮巡的内存步长

    }

    /// <summary>
    /// 逐键补光结构体偏移
    /// </summary>
    public enum ME_OFFSET : int
    {
        /// <summary>
        /// This offset of 12 is a separate constant from the 8 used by FKP_OFFSET.
        /// </summary>
        INIT_STRUCT_OFFSET = 12
    }

    /// <summary>
    /// 功能切换模式子命令 ME_MODE_CMD 枚举
    /// </summary>
    public enum ME_MODE_CMD : int
    {
        /// <summary>
        /// These values must match the MODE byte and the mode fields, where 1 means single, 2 area,
        /// 3 laser, 4 ripple and 5 custom.
        /// </summary>
        SINGLE = 0X01,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM
    }

    /// <summary>
    /// 自定义模式指令包
    /// </summary>
    /// <description>2022/9/16 硬件指令包定义文档(BFCHIP 2102)</description>
    public struct ME_CustomStruct
    {
        /// <summary>
        /// The four reserved UInt32 fields keep the struct at its fixed packet size, so removing or
        /// reordering fields changes the byte layout.
        /// </summary>
        public byte isMulti;
        public byte isRoll;         //轮询：0 关闭 1 启用
        public ushort step;         //每键位轮询步长：0 无步长 1 有步长
        public UInt32 rollDelay;    //自定义模式轮巡灯亮：0000-9999
        private UInt32 reserved1;   //保留
        private UInt32 reserved2;   //保留
        private UInt32 reserved3;   //保留
        private UInt32 reserved4;   //保留
    }

    /// <summary>
    /// 逐键补光具体某一键微码指令包
    /// </summary>
    /// <description>
    /// 2022/9/16 硬件指令包定义文档(BFCHIP 2102)
    /// 每行指令固定33个字节 单片机仅截取32个字节保存(最后一个字节为填充值0xFF)
    /// 蓝牙单包为20字节,第一包保存:0~19   第二包保存:20~31
    /// </description>

    public struct ME_KeyStruct
    {
        /// <summary>
        /// Per the doc comment, each key row is fixed at 33 bytes, of which the device keeps 32.
        /// Over Bluetooth these go out in two packets, holding bytes 0 to 19 and then 20 to 31.
        /// </summary>
        public byte locked;         //键位锁定：0 解锁 1 锁定
        public byte mode;           //键位模式：1 单键 2 区域 3 激光 4 涟漪 5 自定义
        /// <summary>
        /// nullA and nullB are placeholders that keep isCustomRGB and the colour bytes at their
        /// fixed positions.
        /// </summary>
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;    //是否开启单键自定义颜色：0 跟随 1 开启
        public byte r;              //单键亮色:r
        public byte g;              //单键亮色:g
        public byte b;              //单键亮色:b
        public ME_CustomStruct custom;
    }

    /// <summary>
    /// 键盘混合模式-逐键补光模式结构体
    /// </summary>
    /// <description>
    ///  每键循环保存逐键补光具体某一键的模式指令及子菜单参数,最后保存整体逐键的参数 下标换算参考：index=i*ME_KeyStruct,再加上剩余的整体的参数
    /// </description>
    public struct MixEnterStruct
    {
        /// <summary>
        /// The fields up to the reserved byte form the header. The per-key entries follow it, and a
        /// key's position is its index times the ME_KeyStruct size.
        /// </summary>
        public UInt32 crc_value;        //记录写入FLASH时的CRC校验值
        public UInt16 allStep;          //记录储存按键信息的字节长度
        public byte entireMode;         //模式：1 全键独立 2 区域 3 激光 4 涟漪 5 自定义
        public byte entireCustomRGB;    //是否自定义颜色：0 跟随 1 启用
        public byte entireR;            //自定义色：R
        public byte entireG;            //自定义色：G
        public byte entireB;            //自定义色：B
        /// <summary>
        /// This padding byte rounds the header out to an even size.
        /// </summary>
        private byte reserved;          //未使用的填充 1字节
        /// <summary>
        /// Being a managed array, key is a reference and is not laid out inline with the header
        /// fields, so its data has to be packed separately.
        /// </summary>
        public ME_KeyStruct[,] key;
    }

    #region 逐键补光灯光枚举指令 SETTING
    /// <summary>
    /// 逐键补光-呼吸单键子菜单枚举指令
    /// </summary>
    public enum MT_NormallyPageCMD : int
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 逐键补光-混合模式子菜单枚举指令
    /// </summary>
    public enum MixEnterPageCmd : int
    {
        OPEN = 0x10,
        SINGLE,
        AREA,
        LAZER,
        RIPPLE,
        PROG,
        /// <summary>
        /// The values jump from PROG at 0x15 to 0x18, so IMPORT, EXPORT, RESET and LOCK are 0x18 to
        /// 0x1B, and SELECTOR_RETURN is 0x1C.
        /// </summary>
        IMPORT = 0x18,
        EXPORT,
        RESET,
        LOCK,
        SELECTOR_RETURN,
        /// <summary>
        /// SUB_CLOSE (0x1D) and SUB_CLOSE_OVER (0x1E) sit just below CLOSE (0x1F), which is the
        /// same pattern used by the other menus.
        /// </summary>
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F
    }
    #endregion

    #region 通用功能菜单枚举指令

    /// <summary>
    /// 通用功能切换菜单包命令
    /// </summary>
    public enum NaviPageCMD : int
    {
        /// <summary>
        /// NULL is 0, and the page entries count on from 0x10 up to COMBO_KEY_PROG at 0x17.
        /// </summary>
        NULL,
        OPEN = 0x10,
        KEY_PROG,
        MIX_BUTTOM,
        MIX_ATTACH,
        MIX_TOP,
        MIX_ENTER,
        MIX_CIRCLE,
        COMBO_KEY_PROG,
        SUB_CLOSE = 0X1D,
        SUB_CLOSE_OVER,
        CLOSE = 0X1F,
        SETTING = 0xAA,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        /// <summary>
        /// ABOUT follows LANGUAGE and so takes 0xFE, while TEST is 0xFF.
        /// </summary>
        LANGUAGE = 0xFD,
        ABOUT,
        TEST = 0xFF
    }

    /// <summary>
    /// 设置初始化 SETTING
    /// </summary>
    public enum SettingPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
        /// <summary>
        /// DC_PLUS and PWM take 0x22 and 0x23.
        /// </summary>
        DC = 0x21,
        DC_PLUS,
        PWM
    }
    #endregion
    #region 底层灯光设置枚举指令
    /// <summary>
    /// 底层灯光-混合模式子菜单枚举指令
    /// </summary>
    /// <description>2022/9/16底层灯光补光 指令定义</description>
    public enum MixButtomPageCmd : int
    {
        OPEN = 0x10,
        /// <summary>
        /// The effect entries run from 0x11 (MB_EQ) up to MB_HELIX at 0x27, and this menu closes at
        /// 0xED and 0xEF rather than 0x1D and 0x1F.
        /// </summary>
        MB_EQ,
        MB_BREATH,
        MB_STREAM,
        MB_STAR,
        MB_NORMALLY,
        MB_GRADIENT,
        MB_ROLL,
        MB_RIPPLE,
        MB_WIND,
        MB_WAVE,
        MB_LADDER,
        MB_RAIN,
        MB_ASSOCIATE,
        MB_CROSS,
        MB_BUMP,
        MB_WV,
        MB_ROTATION,
        MB_BLINK,
        MB_DONUT,
        MB_LOVE,
        MB_MOBA,
        MB_FPS,
        MB_HELIX,
        SUB_CLOSE = 0xED,
        SUB_CLOSE_OVER,
        CLOSE = 0xEF
    }

    /// <summary>
    /// 底层灯光-混合模式结构体
    /// </summary>
    public struct MixButtom
    {
        /// <summary>
        /// mode and nullA come first, followed by one settings block per effect in a fixed order
        /// that the struct layout depends on.
        /// </summary>
        public byte mode;
        public byte nullA;
        public MB_Eq eq;
        public MB_Normally normally;

        public MB_Breath breath;

        public MB_Light gradient;
        public MB_Breath stream;
        public MB_Light star;
        public MB_Breath roll;
        public MB_Breath ripple;
        public MB_Light wind;
        public MB_Breath wave;
        public MB_Breath ladder;
        public MB_Breath rain;
        public MB_Associate associate;
        public MB_Breath cross;
        public MB_Breath bump;
        public MB_Breath wv;
        public MB_Breath rotation;
        public MB_Breath blink;
        public MB_Breath donut;
        public MB_Breath love;
        public MB_Breath moba;
        public MB_Breath fps;
        public MB_Breath helix;
    }
    #endregion

    #region 圆环灯光设置枚举指令
    /// <summary>
    /// 圆环灯光-全彩子菜单枚举指令
    /// </summary>
    public enum MixCirclePageCmd : int
    {
        OPEN = 0x10,
        /// <summary>
        /// This menu's entries are not in the same order as MC_MODE_CMD, so menu values cannot be
        /// converted arithmetically to mode values. Its close codes are 0xFD, 0xFE and 0xFF.
        /// </summary>
        MC_APM_STREAM,
        MC_STREAM,
        MC_APM_GRADIENT,
        MC_BREATH,
        MC_GRADIENT,
        MC_STAR,
        MC_NORMALLY,
        MC_BLINK,
        MC_APM_REPTILE,
        MC_TIMER,
        MC_BUMP,
        MC_LAZER,
        MC_HORSE,
        SUB_CLOSE = 0xFD,
        SUB_CLOSE_OVER,
        CLOSE = 0xFF
    }
    /// <summary>
    /// 混合模式-圆环子菜单结构体
    /// </summary>
    public struct MixCircle
    {
        public byte mode;
        public byte nullA;
        /// <summary>
        /// The field order here differs from both the menu enum and MC_MODE_CMD.
        /// </summary>
        public MC_Light breath;
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;            //全彩渐变
        public MC_Light apmStream;              //全彩流光
        public MC_Light normally;               //普通恒亮
        public MC_Light blink;                  //警示闪烁
        public MC_Light apm_reptile;            //全彩游走
        public MC_Light timer;                  //背光计时
        public MC_Light bump;                   //突发光束
        public MC_Light lazer;                  //心电跳动
        public MC_Light horse;                  //走马灯光
    }
    #endregion

    #region 顶部区域枚举指令 SETTING
    /// <summary>
    /// 顶部区域子菜单枚举指令
    /// </summary>
    public enum MixTopPageCmd : int
    {
        OPEN = 0x10,
        NORMALLY,
        BREATH,
        GRADIENT,
        /// <summary>
        /// The values jump from GRADIENT at 0x13 to 0x18, and 0x1A is skipped, so RESET is 0x1B and
        /// SELECTOR_RETURN is 0x1C.
        /// </summary>
        IMPORT = 0x18,
        EXPORT,
        RESET = 0x1B,
        SELECTOR_RETURN,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 顶部区域主菜单枚举指令
    /// </summary>
    public enum MixAttachPageCmd : int
    {
        OPEN = 0x10,
        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }
    #endregion
    #region 媒体快捷键自定义
    /// <summary>
    /// 媒体模式自定义功能枚举指令
    /// </summary>
    public enum MediaModePageCmd : int
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 媒体按键结构体
    /// </summary>
    public struct MediaKeyStruct
    {
        /// <summary>
        /// index and data are single bytes, so each media key entry takes two bytes.
        /// </summary>
        public byte index;
        public byte data;
    }
    #endregion
    #region 功能键自定义
    /// <summary>
    /// 功能模式自定义功能枚举指令
    /// </summary>
    public enum ModModePageCmd : int
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 功能键程序单步结构体
    /// </summary>
    public struct ModeKeyStruct
    {
        public byte type;
        public byte keyRow;
        public byte keyCol;
        public byte mouseButton;
        /// <summary>
        /// The mouse coordinates and the interval are 16-bit values, while the other fields are
        /// single bytes.
        /// </summary>
        public UInt16 mouseX;
        public UInt16 mouseY;
        public byte mouseWheel;
        public byte mode;
        public UInt16 interval;
    }
    #endregion
    #region 按键程序
    /// <summary>
    /// 按键程序子菜单枚举指令
    /// </summary>
    public enum ProgModePageCmd : int
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 按键程序命令
    /// </summary>
    public enum PROG_CMD : int
    {
        /// <summary>
        /// The values run from 1 to 6, and they follow the same pattern as the ALL_SET to
        /// ALL_DATA_GET commands in MT_CMD.
        /// </summary>
        PROG_SINGE_SET = 0x01,
        PROG_SINGE_RESET,
        PROG_ALL_SET,
        PROG_ALL_RESET,
        PROG_ALL_DATA_START,
        PROG_ALL_DATA_GET
    }

    /// <summary>
    /// 按键程序指令包索引表
    /// </summary>
    public enum SEQ_INDEX : int
    {
        PACK_HEAD = 0x00,                   //包头
        MASTER,                             //主控
        SEQ_CMD,
        /// <summary>
        /// ALL_PACK_CNT and CUR_PACK_NUM are two bytes each, LAST_PACK_STEP is at 7, and ALL_STEP
        /// covers 0x0A and 0x0B.
        /// </summary>
        ALL_PACK_CNT,
        CUR_PACK_NUM = 0x05,
        LAST_PACK_STEP = 0x07,
        KEY_COL,
        KEY_ROW,
        ALL_STEP,
        STEP_INTERVAL = 0x0C,
        STEP_TYPE = 0x10,
        STEP_COL,
        STEP_ROW,
        /// <summary>
        /// STEP_MOUSE is explicitly 0x11, which is the same value STEP_COL takes, so the two names
        /// share one byte position.
        /// </summary>
        STEP_MOUSE = 0x11,
        STEP_STATUS = 0x13
    }
    #endregion
    /// <summary>
    /// PROG结构体
    /// 每包指令最多保存9个按键程序,每个按键的程序占19个字节所以每包剩余4个字节来进行保存长度、下发索引等参数
    /// </summary>
    public struct ProgKeyStruct
    {
        /// <summary>
        /// 字段步长
        /// </summary>
        public UInt16 step;
        /// <summary>
        /// 轮询使能
        /// </summary>
        public byte isRoll;
        /// <summary>
        /// 组合键模式使能
        /// </summary>
        public byte isComboMode;
        /// <summary>
        /// 轮巡/组合键延时
        /// </summary>
        public UInt16 rollDelay;
        /// <summary>
        /// nullB and nullC, together with the six reserved UInt32 fields, pad the struct out to its
        /// fixed size, so the field order must stay as it is.
        /// </summary>
        public byte nullB;
        public byte nullC;
        private UInt32 reserved1;      //保留
        private UInt32 reserved2;      //保留
        private UInt32 reserved3;      //保留
        private UInt32 reserved4;      //保留
        private UInt32 reserved5;      //保留
        private UInt32 reserved6;      //保留
    }
    #region MixTopStruct 结构体
    /// <summary>
    /// 区域灯光-混合模式结构体
    /// </summary>
    public struct MixTop
    {
        public MT_Led[,] led;
    }
    /// <summary>
    /// 区域灯光-灯光结构体
    /// </summary>
    [Serializable]
    public struct MT_Light
    {
        public byte a;
        public byte r;
        public byte g;
        public byte b;
    }
    /// <summary>
    /// 区域灯光-灯光结构体
    /// </summary>
    [Serializable]
    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }
    #endregion


    #region RGB区域、导入导出指令 SETTING
    /// <summary>
    /// RGB区域 => 指令
    /// </summary>
    /// <description>2021/9/20  二代混合模式-RGB区域子菜单指令</description>
    /// <summary>
    /// RGB区域-子菜单枚举指令
    /// </summary>
    public enum MT_CMD : int
    {
        SINGLE = 0X01,
        ROW,
        WASD,
        ARROW,
        ALL_SET,
        ALL_RESET,
        ALL_DATA_START,
        ALL_DATA_GET
    }
    /// <summary>
    /// RGB区域-灯光
    /// </summary>
    public enum MT_MODE_CMD : int
    {
        NORMALLY = 0x01,
        BREATH,
        GRADIENT,
    }

    /// <summary>
    /// RGB区域 => 指令包索引表
    /// </summary>
    public enum MT_INDEX : int
    {
        PACK_HEAD = 0x00,               //包头: 0x5A
        MASTER,                         //主控 固定: 0x38
        /// <summary>
        /// The values are 1 single key, 2 row, 3 WASD, 4 indicator, 5 set all, 6 reset all, 7 start
        /// of multi-packet data, and 8 multi-packet get, matching MT_CMD.
        /// </summary>
        CMD_TYPE,                       //命令标识 1:单键按键 2:行指令 3:WASD 4:指示灯 5:全键位设置 6:全键位一键重置(保留) 7:多包显示数据起始包 8:多包显示数据获取(保留)
        COL,
        ROW,
        /// <summary>
        /// The values are 1 for light off and 2 for light on, so 0 is not a defined state.
        /// </summary>
        ACTIVE,                         //状态参数 1:灯光关闭 2:灯光打开 
        MODE,                           //灯光模式 1:常亮效果 2:呼吸效果 3:渐变效果
        A,
        R,
        G,
        B
    }
    #endregion


    #region 键盘
    public enum conn_mode_t
    {
        /// <summary>
        /// Over USB the mode is 0x0F, while the two Bluetooth profiles are 0 and 1.
        /// </summary>
        USB_MODE = 0x0F,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01
    }

    /// <summary>
    /// 层按键结构体
    /// </summary>
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;
    }

    /// <summary>
    /// 电源模式
    /// </summary>
    public enum power_mode_t
    {
        /// <summary>
        /// POWER_MODE_BIT equals LOW_POWER_MODE (0x10), so low power is that bit being set, and
        /// POWER_INVALID uses the high nibble 0xF0.
        /// </summary>
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10
    }
    #endregion
}
