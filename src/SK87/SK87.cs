/*
 * Declares the SK87 keyboard's packet vocabulary: master and init command codes, enums that name
 * the byte offset of each field in a packet, page-command enums for each settings screen, and
 * structs that hold device, key and lighting settings. Nothing here builds or reads packets; the
 * offsets and the struct field orders are the contract that other code must apply when it does.
 * Each offset names only the first byte of a field, so a field's width is the gap to the next
 * offset. Several enums give one offset two names, because the same bytes carry different fields
 * for different record kinds. Type names repeat those in the SK75 namespace with different
 * members, so layouts must be taken from the namespace in use.
 */
using System;

namespace RenraDex.Keyboard.SK87
{
    public enum AboutPageCmd
    {
        OPEN                    = 0X10,
        COPY_ID                 = 0X11,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// Offset 2 is the first byte after the head at 0 and the master code at 1, where most index
    /// enums here begin their payload.
    /// </summary>
    public enum BAT_CMD_INDEX {
        BAT_LEVEL                    = 2,
    }

    /// <summary>
    /// The layer byte is at 2 and the CRC-32 value starts at 3, so a four-byte value covers bytes
    /// 3–6.
    /// </summary>
    public enum CRC_INDEX {
        CRC_LAYER           = 2,
        CRC_VALUE           = 3,
    }

    /// <summary>
    /// Two-byte fields show as gaps: ME_ARGB_SPEED covers 10–11 and ME_SPREAD_SPEED 12–13, and
    /// every other field here is one byte. DevCfg lists offsets 2 through 17 in this same order and
    /// has no field for 18 or 19.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD           = 0,            /* 包头 */
        MASTER              = 1,            /* 主指令 */
        DEV_MODE            = 2,            /* 当前模式 */
        KEY_MEM_NUM         = 3,            /* 按键记忆位置 */
        BRIGHT              = 4,            /* 灯效亮度 */
        LIGHT_MODE          = 5,            /* 灯效模式（0-亮度无关模式） */
        MC_BRIGHT           = 6,            /* Media Circle - 亮度 */
        MC_IS_SYNC          = 7,            /* Media Circle - 是否关联跑马灯 */   
        MULTIPLEX_CONFIG    = 8,            /* 绑定多键 */
        KEY_DELAY           = 9,            /* 绑定多键组合后需延时指定时间后再触发键宏 */
        ME_ARGB_SPEED       = 10,           /* MixEnter ARGB NORMAL 速度调节 */
        ME_SPREAD_SPEED     = 12,           /* MixEnter SPREAD 速度调节 */
        MT_BREATH_SPEED     = 14,           /* MixTop BREATH 速度调节 */
        MT_GRADIENT_SPEED   = 15,           /* MixTop GRADIENT 速度调节 */
        MULTIPLEX_CONFIG2   = 16,           /* 键宏支持修饰键2 */
        G24_CHANNEL         = 17,           /* 2.4G 信道 */
        FN_MB_MODE          = 18,           /* Fn + ~ + m */
        FN_MC_MODE          = 19,           /* Fn + ~ + c */
    }

    /// <summary>
    /// Sixteen bytes under sequential layout, one per packet byte 2–17, so each field's struct
    /// offset is its packet offset minus 2. For example, ME_ARGB_SPEED at packet byte 10 maps to
    /// meArgbSpeed at struct offset 8.
    /// </summary>
    public struct DevCfg {
        public byte devMode;
        public byte keyMemNum;

        public byte bright;
        public byte light_mode;

        public byte circleBright;
        public byte circleSync;

        public byte multiPlexConfig;
        public byte keyDelay;

        /// <summary>
        /// The two UInt16 speeds fall at struct offsets 8 and 10, already two-byte aligned, so no
        /// padding moves them away from the packet order.
        /// </summary>
        public UInt16 meArgbSpeed;
        public UInt16 meSpreadSpeed;
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;
        public byte multiPlexConfig2;
        public byte g24_channel;
    }

    /// <summary>
    /// The speeds take two bytes each (5–6 and 7–8), SPEC_COUNT one byte at 9 and MAIN_GAIN one
    /// byte at 10. SPEC_GAIN starts six bytes at 11–16, one for each of MB_Eq's spec_gain1 to
    /// spec_gain6, which end just before LIGHT_SYNC_ACTIVE at 17.
    /// </summary>
    public enum FAST_CONN_CMD_INDEX {
        FC_DEV_MODE                 = 2,
        FC_MB_ACTIVE                = 3,
        FC_MB_MODE                  = 4,
        FC_EQ_STREAM_SPEED          = 5,
        FC_EQ_SPEC_SPEED            = 7,
        FC_EQ_SPEC_COUNT            = 9,
        FC_EQ_MAIN_GAIN             = 10,
        FC_EQ_SPEC_GAIN             = 11,
        FC_LIGHT_SYNC_ACTIVE        = 17,
        FC_ROM_VERSION              = 18,
    }

    /// <summary>
    /// 8 equals the size of the two UInt32 fields, crcValue and allStep, that open
    /// FullKeyProgStruct.
    /// </summary>
    public enum FKP_OFFSET {
        INIT_STRUCT_OFFSET      = 8,            /* 结构体开始偏移量 */
    }

    /// <summary>
    /// MOD, PROG and MEDIA (0x11–0x13) name the same three kinds as KeyStruct's mod, prog and media
    /// fields.
    /// </summary>
    public enum FullKeyProgPageCmd
    {
        OPEN                    = 0X10,
        MOD                     = 0X11,
        PROG                    = 0X12,
        MEDIA                   = 0X13,
        RESET                   = 0X14,
        LOCK                    = 0X15,
        SELECTOR_RETURN         = 0X16,
        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// Two UInt32 header fields, eight bytes in all, precede the key grid.
    /// </summary>
    public struct FullKeyProgStruct {
        public UInt32 crcValue;
        public UInt32 allStep;
        /// <summary>
        /// This is an array reference, null in a default FullKeyProgStruct; copies of the struct
        /// share the same grid.
        /// </summary>
        public KeyStruct[,] key;
    }

    /// <summary>
    /// Each value, 2, 4 and 8, is a single distinct bit.
    /// </summary>
    public enum HEAD_CMD {
        FAST_CONN               = 2,
        HAND                    = 4,
        MASTER_PROC             = 8,
    }

    /// <summary>
    /// The colour bytes at 5–7 follow the same r, g, b order as indicator_led_t, though that struct
    /// opens with a spare byte rather than index, active and mode.
    /// </summary>
    public enum INDICATOR_INDEX
    {
        PACK_HEAD               = 0,            /* 包头 */
        MASTER                  = 1,            /* 主指令 */
        INDEX                   = 2,            /* 指示灯编号：0-NUM, 1-CAPS, 2-SCROLL */
        ACTIVE                  = 3,            /* 指示灯状态 */
        MODE                    = 4,            /* 指示灯效果模式：0-常亮，1-呼吸 */
        R                       = 5,            /* 指示灯效果颜色 */
        G                       = 6,            /* 指示灯效果颜色 */
        B                       = 7,            /* 指示灯效果颜色 */
    }

    /// <summary>
    /// The CRC initialisers 0xC1, 0xC2 and 0xC5 have the same values as MASTER_CMD's KEY_M1_CRC,
    /// KEY_M2_CRC and ME_CRC. The other codes do not match MASTER_CMD: MB_INIT is 0x06 here and
    /// MASTER_CMD.MB is 0x05. Declaration order is not value order: ME_SEQ_INIT 0x0A comes before
    /// MC_INIT 0x09. Enum.GetValues returns the values sorted, not in source order.
    /// </summary>
    public enum INIT_CMD {
        KEY_M1_CRC_INIT         = 0XC1,         /* SK87键宏M1层 CRC-32初始化 */
        KEY_M2_CRC_INIT         = 0XC2,         /* SK87键宏M2层 CRC-32初始化 */
        ME_CRC_INIT             = 0XC5,         /* 混合灯效-MixEnter CRC-32初始化 */
        INIT_START              = 0X00,         /* 状态机初始化-开始 */
        DEV_INFO                = 0XF0,         /* 设备信息 */
        DEV_INIT                = 0X01,         /* 设备属性初始化 */
        LAYER_KEY_INIT          = 0X0C,         /* 按键层配置初始化 */
        KEY_M1_INIT             = 0X02,         /* SK87键宏M1层初始化 */
        KEY_M1_SEQ_INIT         = 0X03,         /* SK87键宏M1层键序初始化 */
        KEY_M2_INIT             = 0X04,         /* SK87键宏M2层初始化 */
        KEY_M2_SEQ_INIT         = 0X05,         /* SK87键宏M2层键序初始化 */
        MB_INIT                 = 0X06,         /* 混合灯效-MixButtom初始化 */
        MT_INIT                 = 0X07,         /* 混合灯效-MixTop初始化 */
        ME_INIT                 = 0X08,         /* 混合灯效-MixEnter初始化 */
        ME_SEQ_INIT             = 0X0A,         /* 混合灯效-MixEnter键序初始化 */
        MC_INIT                 = 0X09,         /* 灯带-MediaCircle初始化 */
        MA_INIT                 = 0X0B,         /* 混合灯效-MixAttach初始化 */
        INDICATOR_INIT          = 0X0D,         /* 指示灯初始化 */
        INIT_END                = 0XFE,         /* 状态机初始化-结束 */
        DRIVER_SLAVE_TEST       = 0XEE,
    }

    /// <summary>
    /// This header has the same shape as SEQ_INDEX: packet count at 3–4, current packet number at
    /// 5–6, a one-byte length at 7, and payload from 8. With a length of 20, payload occupies bytes
    /// 8 to 27.
    /// </summary>
    public enum INIT_INDEX
    {
        PACK_HEAD               = 0,    /* 包头 */
        MASTER                  = 1,    /* 主指令 */
        INIT_MODE               = 2,    /* 初始化模式 */

        INIT_ALL_PACK_CNT       = 3,    /* 数据包总数 */
        INIT_CUR_PACK_CNT       = 5,    /* 当前包号 */
        INIT_LAST_PACK_SIZE     = 7,    /* 当前包数据长度 */
        INIT_DATA               = 8,    /* 数据起始位置 */
    }

    /// <summary>
    /// It inherits PropertyChanged, the event through which changes to IsPlaying can be observed;
    /// the interface itself adds only this read-only flag.
    /// </summary>
    public interface ISoundPlayer : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }

    /// <summary>
    /// Row at 4 comes before column at 5, the same row-then-col order as layer_key_t.
    /// </summary>
    public enum KEY_LAYER_CONFIG_INDEX {
        PACK_HEAD               = 0,            /* 包头 */
        MASTER                  = 1,            /* 主指令 */

        KEY_LAYER               = 2,            /* 按键层数 */
        KEY_LAYER1_ACTIVE       = 3,            /* LAYER_1激活按键 */
        LAYER_KEY_ROW           = 4,            /* Layer按键-Y坐标 */
        LAYER_KEY_COL           = 5,            /* Layer按键-X坐标 */
    }

    /// <summary>
    /// Offsets 2–5 are common to every key command. From 6 on, the same bytes hold one of three
    /// layouts, Mod, Prog or Media, which is why KEY_TYPE, KEY_STEP and MEIDA_BYTE all equal 6.
    /// KEY_ALL_STEP at 18 lies just past the Mod layout, which ends with the two-byte
    /// KEY_HOT_INTERVAL at 16–17.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD               = 0,            /* 包头 */
        MASTER                  = 1,            /* 主指令 */

        KEY_CMD_TYPE            = 2,            /* 键宏指令类型 */
        KEY_ALL_STEP            = 18,           /* 键宏命令总步数 */
        KEY_ROW                 = 3,            /* 按键坐标-Y行 */
        KEY_COL                 = 4,            /* 按键坐标-X列 */
        KEY_MODE                = 5,            /* 单键模式 */

        /*Mod*/
        KEY_TYPE                = 6,            /* 按键类型 */
        /// <summary>
        /// Bytes 6–17 match ModeKeyStruct field for field: type, row, column, mouse button, a
        /// two-byte X at 10, a two-byte Y at 12, wheel 14, mode 15, and interval 16–17.
        /// </summary>
        DES_ROW                 = 7,            /* 修饰键-目标Y行 */
        DES_COL                 = 8,            /* 修饰键-目标X列 */
        DES_MOUSE_BUTTON        = 9,            /* 修饰键-目标鼠标按键 */
        DES_MOUSE_X             = 10,           /* 修饰键-鼠标坐标X */
        DES_MOUSE_Y             = 12,           /* 修饰键-鼠标坐标Y */
        DES_MOUSE_WHEEL         = 14,           /* 修饰键-鼠标滚轮 */
        MODE                    = 15,            /* 模式 */
        KEY_HOT_INTERVAL        = 16,           /* 热键时长 */

        /* Prog */
        KEY_STEP                = 6,            /* 指定键宏操作步骤 */
        /// <summary>
        /// In the Prog layout, step takes 6–7, so the roll flag lands on 8, the spare byte on 9 and
        /// the two-byte delay on 10–11.
        /// </summary>
        KEY_IS_ROLL             = 8,            /* 是否循环 */       
        PROG_NULL               = 9,            /* 空字节 */
        KEY_ROLL_DELAY          = 10,           /* 循环延时 */

        /* Media */
        MEIDA_BYTE              = 6,            /* Half Word 类型 */
        MEIDA_DATA              = 7,            /* Half Word 触发值 */
        MEIDA_UP_CLEAR          = 8,            /* Page Closed 是否自动清除有效状态 */
        MEIDA_NULL              = 9,            /* Reserved */
    }

    public enum KeyLayerPageCmd
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,
        CANCEL                  = 0X12,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// mod, prog and media sit side by side rather than overlaid, so each key stores all three
    /// records even though a packet carries only one of them from offset 6. Under sequential layout
    /// the struct is 24 bytes: 2 for mode and locked, 12 for mod, 6 for prog and 4 for media.
    /// </summary>
    public struct KeyStruct
    {
        public byte mode;                /* 灯效模式 */
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
        public MediaKeyStruct media;
    }

    public enum LIGHT_INIT_CMD {                    /* 灯效初始情景模式 */
        MB_INIT_CMD             = 0,                /* 补充光效图案初始化情景模式 */
        MT_INIT_CMD             = 1,                /* 顶部光效矩阵初始化情景模式 */
        ME_INIT_CMD             = 2,                /* 混合灯效矩阵初始化情景模式 */
        MEC_SEQ_INIT_CMD        = 3,                /* 混合灯效矩阵初始化情景模式 */
        EQ_INIT_CMD             = 4,

    }

    /// <summary>
    /// Init sections use different numbers here than in INIT_CMD for the same topics: MB is 0x05
    /// against MB_INIT 0x06, and ME is 0x09 against ME_INIT 0x08. A value of one enum therefore
    /// does not carry over to the other by cast. The paired open and end codes differ by one: HOOK
    /// 0xE1/0xE2, DRIVER 0xF1/0xF2 and FN 0xF3/0xF4.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC              = 0XC1,             /* 读取EEPROM键宏-层CRC32校险值 */
        KEY_M2_CRC              = 0XC2,             /* 读取EEPROM键宏-层CRC32校险值 */
        ME_CRC                  = 0XC5,             /* 读取EEPROM灯效-混合灯效MixEnter CRC32校险值 */

        DRIVER_INIT             = 0X00,             /* 驱动根据预留字节执行操作 */
        SLAVE_INIT              = 0X01,             /* 从机找到相关文件至电脑PC */
        DEV                     = 0X02,             /* 键盘-设备信息初始化初始化 */
        KEY_LAYER               = 0X0C,             /* 键盘-按键层配置 */

        KEY                     = 0X03,             /* 键盘-键宏初始化 */
        KEY_SEQ                 = 0X04,             /* 键盘-键宏键序初始化 */

        MB                      = 0X05,             /* 键盘-补充灯效初始化 */
        MB_EQ                   = 0X06,             /* 键盘-补充灯效音频数据初始化 */
        MA                      = 0X07,             /* 键盘-补充灯效Attach初始化 */ 
        MT                      = 0X08,             /* 键盘-顶部灯效初始化 */

        ME                      = 0X09,             /* 键盘-混合灯效初始化 */
        ME_SEQ                  = 0X0A,             /* 键盘-混合灯效键序初始化 */
        MC                      = 0X0B,             /* 键盘-多媒体灯带-初始化 */
        INDICATOR               = 0X0D,             /* 键盘-指示灯初始化 */

        BAT                     = 0XB1,             /* 电池等级 */

        HOOK_OP                 = 0XE1,             /* 驱动开启HOOK */
        HOOK_ED                 = 0XE2,
        
        DRIVER_OP               = 0XF1,             /* 驱动开启 */
        DRIVER_ED               = 0XF2,
        
        FN_OP                   = 0XF3,             /* 驱动开启OSD */
        FN_ED                   = 0XF4,

        PLAY_NEXT               = 0XF5,             /* 驱动执行音乐下一曲 */
        PLAY_PREVIOUS           = 0XF6,
        PLAY_PAUSE              = 0XF7,
        SAVE_END                = 0XFE,
        
        FACTORY_RESET           = 0XCC,             /* 恢复出厂设置 */
        IAP_MODE                = 0XDD,             /* 切换到ISP模式 */


    }

    /// <summary>
    /// The offsets are the same as MB_INDEX: mode at 2, two two-byte speeds at 3–4 and 5–6, then
    /// the custom flag and r, g, b at 7–10.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD               = 0,            /* 包头 */
        MASTER                  = 1,            /* 主指令 */

        MODE                    = 2,            /* Ripple激活预设模式 */
        SPEED1                  = 3,            /* 速度：形状大小变化速度 */
        SPEED2                  = 5,            /* 速度：渐变色相移动速度 */
        IS_CUSTOM_RGB           = 7,            /* 是否线性渐变（自定义颜色） */
        R                       = 8,            /* 灯效颜色 */
        G                       = 9,            /* 灯效颜色 */
        B                       = 10,           /* 灯效颜色 */

    }

    public enum MA_LaserPageCmd
    {
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// RIPPLE 1 and LASER 2 equal MixAttachPageCmd's MA_RIPPLE 0x11 and MA_LASER 0x12 minus 0x10.
    /// </summary>
    public enum MA_MODE_CMD {
        RIPPLE                  = 1,
        LASER                   = 2,
    }

    public enum MA_RipplePageCmd
    {
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// Colour comes first and speed last here, while MB_INDEX puts the speeds at 3–6 before the
    /// colour at 7–10. speed1 sits at struct offset 4, already two-byte aligned, so the struct is
    /// six bytes.
    /// </summary>
    public struct MB_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    public enum MB_BreathPageCmd
    {
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// Fourteen bytes: mode and buttomMode, the two speeds at struct offsets 2 and 4, count at 6,
    /// then seven signed gains at 7–13. The main gain and the six spec gains match
    /// FAST_CONN_CMD_INDEX offsets 10 and 11–16.
    /// </summary>
    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;
        public UInt16 stream_speed;
        public UInt16 spec_speed;
        public byte spec_count;

        /// <summary>
        /// The gains are sbyte, so each holds −128 to 127 and a byte 0xFF reads as −1.
        /// </summary>
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }

    /// <summary>
    /// SET_RECORD_DEVICE (0x01) and TEST_ADD (0xE0) fall outside the 0x10–0x1F frame of the other
    /// codes. EQ_EXT_RESET takes 0x1E, the value most pages give SUB_CLOSE_OVER.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN                    = 0X10,
        SET_RECORD_DEVICE       = 0X01,
        EQ_EXT_RESET            = 0X1E,
        CLOSE                   = 0X1F,
        TEST_ADD                = 0XE0,
    }

    public enum MB_GradientPageCmd
    {
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }

    /* 顶部补充灯效结构体字段索引 */
    public enum MB_INDEX
    {
        PACK_HEAD               = 0,            /* 包头 */
        MASTER                  = 1,            /* 主指令 */

        MODE                    = 2,            /* 激活预设模式 */
        SPEED1                  = 3,            /* 速度：形状大小变化速度 */
        SPEED2                  = 5,            /* 速度：渐变色相移动速度 */
        IS_CUSTOM_RGB           = 7,            /* 是否线性渐变（自定义颜色） */
        R                       = 8,            /* 灯效颜色 */
        G                       = 9,            /* 灯效颜色 */
        B                       = 10,           /* 灯效颜色 */

        /// <summary>
        /// The EQ fields reuse offsets 7–10, which colour records use for IS_CUSTOM_RGB and R, G,
        /// B, so the meaning of these bytes depends on the kind of record; EQ_SPEC_GAIN starts at
        /// 10.
        /// </summary>
        EQ_MODE                 = 7,            /* EQ模式 */
        EQ_BUTTOM_MODE          = 8,            /* EQ Id匹配 */
        EQ_MAIN_GAIN            = 9,            /* EQ 总增益 */
        EQ_SPEC_GAIN            = 10,           /* EQ 分频点增益 */
    }

    /// <summary>
    /// Two speeds and nothing else, four bytes, matching MB_INDEX's SPEED1 at 3–4 and SPEED2 at
    /// 5–6.
    /// </summary>
    public struct MB_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    /* 顶部补充灯效模式 */
    public enum MB_MODE_CMD {

        /// <summary>
        /// EQ 1 through WIND 9 follow the same order as MixButtom's effect fields. They do not
        /// follow MixButtomPageCmd: BREATH is 3 here but MB_BREATH is 0x12, and NORMALLY is 2 here
        /// but MB_NORMALLY is 0x15.
        /// </summary>
        EQ                      = 1,
        NORMALLY                = 2,
        BREATH                  = 3,
        GRADIENT                = 4,
        STREAM                  = 5,
        STAR                    = 6,
        ROLL                    = 7,
        RIPPLE                  = 8,
        WIND                    = 9,
    };

    /// <summary>
    /// Colour without a speed, four bytes; MB_Breath adds speed1 to the same four.
    /// </summary>
    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    public enum MB_NormallyPageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }    

    public enum MB_RipplePageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }    

    public enum MB_RollPageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }    

    public enum MB_StarPageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }    

    public enum MB_StreamPageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }      

    public enum MB_WindPageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }

    public enum MC_ApmGradientPageCmd
    {
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }

    public enum MC_ApmReptilePageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }    

    public enum MC_ApmStreamPageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }    

    public enum MC_BlinkPageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }    

    /// <summary>
    /// This has the same six-byte shape as MB_Breath: colour first, then one speed at struct offset
    /// 4.
    /// </summary>
    public struct MC_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    public enum MC_BreathPageCmd
    {
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }

    public enum MC_GradientPageCmd
    {
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }

    /* 灯带跑马灯效结构体字段索引 */
    public enum MC_INDEX
    {
        PACK_HEAD               = 0,            /* 包头 */
        MASTER                  = 1,            /* 主指令 */

        /// <summary>
        /// Offset 2 has no name here, so each field sits one byte later than in MB_INDEX: mode at
        /// 3, speeds at 4–5 and 6–7, the custom flag at 8 and colour at 9–11.
        /// </summary>
        MODE                    = 3,            /* 激活预设模式 */
        SPEED1                  = 4,            /* 速度：形状大小变化速度 */
        SPEED2                  = 6,            /* 速度：渐变色相移动速度 */
        IS_CUSTOM_RGB           = 8,            /* 是否线性渐变（自定义颜色） */
        R                       = 9,            /* 灯效颜色 */
        G                       = 10,            /* 灯效颜色 */
        B                       = 11,            /* 灯效颜色 */
    }

    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    /* 灯带跑马灯效模式 */
    public enum MC_MODE_CMD {
        /// <summary>
        /// Mode numbers follow neither MixCirclePageCmd nor MixCircle's field order: APM_GRADIENT
        /// is 1 here, MC_APM_GRADIENT is 0x13, and apmGradient is MixCircle's fifth effect field.
        /// </summary>
        APM_GRADIENT            = 1,
        APM_STREAM              = 2,
        BREATH                  = 3,
        GRADIENT                = 4,
        STREAM                  = 5,
        STAR                    = 6,
        NORMALLY                = 7,
        BLINK                   = 8,
        APM_REPTILE             = 9,
    };

    public struct MC_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    public enum MC_NormallyPageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }    

    public enum MC_StarPageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }    

    public enum MC_StreamPageCmd
    {        
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
    }    

    /// <summary>
    /// MOUSE_HOOK_PAUSE and MOUSE_HOOK_RESUME at 0x14 and 0x15 sit between COMPLETE and
    /// APPLY_DELAY; every other code here has the same value as in ProgModePageCmd.
    /// </summary>
    public enum ME_CustomPageCMD
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,        
        RECORD                  = 0X12,        
        COMPLETE                = 0X13,
        MOUSE_HOOK_PAUSE        = 0X14,
        MOUSE_HOOK_RESUME       = 0X15,    
        APPLY_DELAY             = 0X16,
        CANCEL_DELAY            = 0X17,            
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// ME_ALL_STEP is two bytes at 3–4. Column comes before row here, at 5 and 6, while
    /// KEY_PROG_INDEX has row at 3 and column at 4. ROLL_DELAY covers four bytes, 14–17, matching
    /// the UInt32 rollDelay of ME_CustomStruct, and step data begins at 18.
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD               = 0,            /* 包头 */
        MASTER                  = 1,            /* 主指令 */

        ME_CMD                  = 2,            /* 任务指令 */
        ME_ALL_STEP             = 3,            /* 按键步骤长度 */
        KEY_COL                 = 5,            /* 按键坐标-X列 */
        KEY_ROW                 = 6,            /* 按键坐标-Y行 */
        IS_LOCK                 = 7,            /* 按键坐标-锁定 */

        MODE                    = 8,            /* 激活预设模式 */
        IS_CUSTOM_RGB           = 9,            /* 是否线性渐变（自定义颜色） */
        LED_R                   = 10,           /* 灯效颜色-红 */
        LED_G                   = 11,           /* 灯效颜色-绿 */
        LED_B                   = 12,           /* 灯效颜色-蓝 */

        IS_ROLL                 = 13,           /* 自定义光效-是否循环 */
        ROLL_DELAY              = 14,           /* 自定义光效-延时时间 */
        STEP                    = 18,           /* 自定义光效-步骤 */
    }

    /// <summary>
    /// Sixteen bytes under sequential layout. locked, mode and two spare bytes take 0–3, which puts
    /// the custom flag and colour at 4–7. The eight-byte ME_CustomStruct follows at 8–15.
    /// </summary>
    public struct ME_KeyStruct
    {
        public byte locked;            /* 按键锁定 */
        public byte mode;                 /* 模式 */
        public byte nullA;
        public byte nullB;

        public byte isCustomRGB;        /* 是否线性渐变（自定义颜色） */
        public byte r;                  /* 预设灯效红色 R */
        public byte g;                  /* 预设灯效绿色 G */
        public byte b;                  /* 预设灯效蓝色 B */

        public ME_CustomStruct custom;
    }

    /* 混合灯效模式 */
    public enum ME_MODE_CMD {
        /// <summary>
        /// SINGLE 1 through RIPPLE 4 equal MixEnterPageCmd's SINGLE 0x11 through RIPPLE 0x14 minus
        /// 0x10, and CUSTOM 5 equals PROG 0x15 minus 0x10.
        /// </summary>
        SINGLE                  = 1,
        AREA                    = 2,
        LAZER                   = 3,
        RIPPLE                  = 4,
        CUSTOM                  = 5,
    };

    public enum ME_NormalPageCMD
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,
        CANCEL                  = 0X12,        
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// 12 equals the header size of the SK75 MixEnterStruct: 4 bytes of crc, 2 of allStep and six
    /// single bytes.
    /// </summary>
    public enum ME_OFFSET {
        INIT_STRUCT_OFFSET      = 12,           /* 混合灯效-MixEnter-结构体开始偏移量 */
    }

    public enum ME_SinglePageCMD
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,        
        CANCEL                  = 0X12,            
        CLOSE                   = 0X1F,
    }

    /* 顶部灯效结构体字段索引 */
    public enum MT_INDEX
    {
        PACK_HEAD               = 0,            /* 包头 */
        MASTER                  = 1,            /* 主指令 */

        /// <summary>
        /// Column comes first at 2 and row at 3. REGION and ACTIVE at 4–5 precede the mode and
        /// colour bytes at 6–9.
        /// </summary>
        COL                     = 2,            /* 灯珠坐标-列 */
        ROW                     = 3,            /* 灯珠坐标-行 */
        REGION                  = 4,            /* 灯效区域 */
        ACTIVE                  = 5,            /* 灯效状态 */

        MODE                    = 6,            /* 激活预设模式 */
        R                       = 7,            /* 灯效颜色 */
        G                       = 8,            /* 灯效颜色 */
        B                       = 9,            /* 灯效颜色 */
    }

    /// <summary>
    /// Eight bytes and no padding, because every member is made of bytes: actived, mode, then two
    /// three-byte colour records. Only normally and breath have colour records here.
    /// </summary>
    public struct MT_Led
    {
        /* 灯效状态相关字段 */
        public byte actived;

        /* 灯效预设相关字段 */
        public byte mode;

        public MT_Light normally;
        public MT_Light breath;
    }

    /// <summary>
    /// Three bytes in r, g, b order, matching MT_INDEX's R, G, B at 7–9.
    /// </summary>
    public struct MT_Light
    {
        /* 灯效预设相关字段 */
        public byte r;
        public byte g;
        public byte b;
    }

    /* 顶部超光效模式 */
    public enum MT_MODE_CMD {
        /// <summary>
        /// NORMALLY 1, BREATH 2 and GRADIENT 3 equal MixTopPageCmd's codes 0x11–0x13 minus 0x10.
        /// </summary>
        NORMALLY                = 1,
        BREATH                  = 2,
        GRADIENT                = 3,
    };

    public enum MT_NormallyPageCMD
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,        
        CANCEL                  = 0X12,          
        CLOSE                   = 0X1F,
    }

    public enum MediaModePageCmd
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,
        CANCEL                  = 0X12,
        CLOSE                   = 0X1F,
    }

    public enum MixAttachPageCmd
    {
        OPEN                    = 0X10,
        MA_RIPPLE               = 0X11,
        MA_LASER                = 0X12,
        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// The effect fields follow MB_MODE_CMD order exactly, EQ 1 through WIND 9, so the k-th effect
    /// field belongs to mode k. roll, ripple and wind are MB_Light, which holds speeds only.
    /// </summary>
    public struct MixButtom
    {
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

    /// <summary>
    /// DC, DC_PLUS and PWM at 0x21–0x23 lie above CLOSE and share their values with SK75's
    /// SettingPageCmd codes of the same names.
    /// </summary>
    public enum MixButtomPageCmd
    {
        OPEN                    = 0X10,
        MB_EQ                   = 0X11,
        MB_BREATH               = 0X12,
        MB_STREAM               = 0X13,
        MB_STAR                 = 0X14,
        MB_NORMALLY             = 0X15,
        MB_GRADIENT             = 0X16,
        MB_ROLL                 = 0X17,
        MB_RIPPLE               = 0X18,
        MB_WIND                 = 0X19,

        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
        DC                      = 0X21,
        DC_PLUS                 = 0X22,
        PWM                     = 0X23,

    }

    /// <summary>
    /// blink and apm_reptile use MC_Breath (colour plus one speed), and normally uses MC_Normally
    /// (colour only). gradient, stream, star, apmGradient and apmStream use MC_Light (two speeds).
    /// </summary>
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

    public enum MixCirclePageCmd
    {
        OPEN                    = 0X10,
        MC_APM_STREAM           = 0X11,
        MC_STREAM               = 0X12,
        MC_APM_GRADIENT         = 0X13,
        MC_BREATH               = 0X14,
        MC_GRADIENT             = 0X15,
        MC_STAR                 = 0X16,
        MC_NORMALLY             = 0X17,
        MC_BLINK                = 0X18,
        MC_APM_REPTILE          = 0X19,
        
        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
    }

    public enum MixEnterPageCmd
    {
        OPEN                    = 0X10,
        SINGLE                  = 0X11,
        AREA                    = 0X12,
        LAZER                   = 0X13,
        RIPPLE                  = 0X14,
        PROG                    = 0X15,
        RESET                   = 0X1A,
        LOCK                    = 0X1B,
        SELECTOR_RETURN         = 0X1C,    
        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// This is an array reference, null in a default MixTop and shared between copies of the
    /// struct.
    /// </summary>
    public struct MixTop
    {
        public MT_Led[,] led;
    }

    public enum MixTopPageCmd
    {
        OPEN                    = 0X10,
        NORMALLY                = 0X11,
        BREATH                  = 0X12,
        GRADIENT                = 0X13,
        RESET                   = 0X1B,
        SELECTOR_RETURN         = 0X1C,    
        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
    }   

    public enum ModModePageCmd
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,
        CANCEL                  = 0X12,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// Bytes 6..9 of a Media key row (KEY_PROG_INDEX.MEIDA_*).
    /// </summary>
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        /// <summary>
        /// Fills MEIDA_NULL at 9, which makes the record four bytes, covering 6–9.
        /// </summary>
        public byte nullA;
    }

    /// <summary>
    /// ME_INDEX.IS_ROLL..STEP of a custom MixEnter key, laid out as ME_Custom's fixed fields.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        /// <summary>
        /// step sits at struct offset 2, two-byte aligned, and rollDelay follows at 4, so the
        /// struct is eight bytes with no padding.
        /// </summary>
        public UInt16 step;
        public UInt32 rollDelay;
    }

    /// <summary>
    /// Twelve bytes, one-to-one with KEY_PROG_INDEX 6–17: each field's struct offset plus 6 gives
    /// its packet offset. For example, mouseX at 4 maps to DES_MOUSE_X at 10, and interval at 10
    /// maps to KEY_HOT_INTERVAL at 16.
    /// </summary>
    public struct ModeKeyStruct
    {
        public byte type;
        public byte keyRow;
        public byte keyCol;
        public byte mouseButton;
        public UInt16 mouseX;
        public UInt16 mouseY;
        public byte mouseWheel;
        public byte mode;
        public UInt16 interval;
    }
    /// <summary>
    /// NULL is 0, the value of default(NaviPageCMD). Page targets run 0x11–0x16, and FACTORY_RESET
    /// 0xCC and IAP_MODE 0xDD equal MASTER_CMD's codes of those names.
    /// </summary>
    public enum NaviPageCMD
    {
        NULL                    = 0,
        OPEN                    = 0X10,
        KEY_PROG                = 0X11,
        MIX_BUTTOM              = 0X12,
        MIX_ATTACH              = 0X13,
        MIX_TOP                 = 0X14,
        MIX_ENTER               = 0X15,
        MIX_CIRCLE              = 0X16,

        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
        FACTORY_RESET           = 0XCC,
        IAP_MODE                = 0XDD,
        LANGUAGE                = 0XFD,
        ABOUT                   = 0XFE,
        TEST                    = 0XFF,
    }

    /// <summary>
    /// Bytes 6..11 of a Prog key row (KEY_PROG_INDEX.KEY_STEP..KEY_ROLL_DELAY).
    /// </summary>
    public struct ProgKeyStruct
    {
        public UInt16 step;
        public byte isRoll;
        /// <summary>
        /// Fills KEY_PROG_INDEX.PROG_NULL at 9, so rollDelay lands on packet byte 10 and on a
        /// two-byte struct boundary.
        /// </summary>
        public byte nullA;
        public UInt16 rollDelay;
    }

    public enum ProgModePageCmd
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,
        RECORD                  = 0X12,
        COMPLETE                = 0X13,
        APPLY_DELAY             = 0X16,
        CANCEL_DELAY            = 0X17,
        CLOSE                   = 0X1F,
    }    

    /// <summary>
    /// The first step record spans 12–19: a four-byte interval, then type, column or mouse button,
    /// row and status.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD               = 0,            /* 包头 */
        MASTER                  = 1,            /* 主指令 */
        MODE                    = 2,            /* 键宏序列指令 */
        ALL_PACK_CNT            = 3,            /* 数据包总数 */
        CUR_PACK_NUM            = 5,            /* 当前包号 */
        LAST_PACK_STEP          = 7,            /* 并发数为0时属性值为：最后一包长度；并发数>0属性值为：并发延迟ms数 */
        KEY_COL                 = 8,            /* 被修改记忆按键-X坐标 */
        KEY_ROW                 = 9,            /* 被修改记忆按键-Y坐标 */
        ALL_STEP                = 10,           /* 键宏序列步骤数 */
        STEP_INTERVAL           = 12,           /* 键宏序列延时 */
        STEP_TYPE               = 16,           /* 键宏序列-类型 */
        STEP_COL                = 17,           /* 键宏序列-按键X坐标 */
        STEP_ROW                = 18,           /* 键宏序列-按键Y坐标 */
        /// <summary>
        /// STEP_MOUSE and STEP_COL are both 17, so a step uses that byte either as a mouse button
        /// or as a key column, and turning 17 back into a name yields only one of them.
        /// </summary>
        STEP_MOUSE              = 17,           /* 键宏序列-鼠标按键 */
        STEP_STATUS             = 19,           /* 键宏序列-状态 */
    }

    /// <summary>
    /// 0 is BLE_MODE1, so a default value reads as the first BLE mode rather than USB (0x0F).
    /// </summary>
    public enum conn_mode_t
    {
        USB_MODE            = 0x0F,
        BLE_MODE1           = 0x00,
        BLE_MODE2           = 0x01
    }

    /// <summary>
    /// The spare byte comes first, so the colour sits at offsets 1–3.
    /// </summary>
    public struct indicator_led_t
    {
        public byte nullA;
        /* 灯珠数据 */
        public byte r;
        public byte g;
        public byte b;
    }

    public struct indicator_t
    {
        public indicator_led_t[] led;
    }

    /// <summary>
    /// A spare byte stands where SK75's layer_key_t has is_up_trig, so both are four bytes.
    /// </summary>
    public struct layer_key_t
    {
        public byte is_actived;         /* 按键状态-是否激活 */
        public byte row;                /* 按键坐标-Y行 */
        public byte col;                /* 按键坐标-X列 */
        public byte nullA;
    }

    /// <summary>
    /// Masking with 0x10 separates low (0x10) from high (0); POWER_INVALID, 0xF0, also has that bit
    /// set.
    /// </summary>
    public enum power_mode_t {
        POWER_INVALID       = 0XF0,
        HIGH_POWER_MODE     = 0X0,             /* 高功耗模式，可为PWN驱动的LED灯使用完整的刷新率和亮度 */
        LOW_POWER_MODE      = 0X10,            /* 低功耗模式，可为PWN驱动的LED灯使用最低刷新率和亮度 */
        POWER_MODE_BIT      = 0X10,            /* 低功耗模式与高功耗模式切换阈位值 */
    }
}
