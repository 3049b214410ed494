/*
 * Defines the command codes, packet byte offsets and value structs used to talk to the keyboard
 * about its settings. Every page-command enum here uses OPEN = 0x10 and CLOSE = 0x1F. Those with
 * child screens also use 0x1D and 0x1E for SUB_CLOSE and SUB_CLOSE_OVER. The *_INDEX enums give
 * byte positions in a packet, and a two-byte field shows up as a jump of two to the next member.
 * Several index enums give one value to more than one name, so what a byte means depends on the
 * command the packet carries.
 */
using RenraDex.Util;

namespace RenraDex.Keyboard.Pro21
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
        /// <summary>
        /// FACTORY_RESET 0xCC and IAP_MODE 0xDD hold the same values as the same-named MASTER_CMD
        /// members.
        /// </summary>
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
    // 单键层
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,  // 打开
        SAVE = 0x11,  // 保存
        CANCEL = 0x12,  // 取消
        CLOSE = 0x1F,  // 关闭
    }
    /// <summary>
    /// 0x08 equals the size of FullKeyProgStruct's two leading uint fields, crcValue and allStep (4
    /// + 4 bytes), which come before the key array.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x08,
    }
    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        /// <summary>
        /// In a default FullKeyProgStruct this array is null, so it must be allocated with its row
        /// and column sizes before any key is read or written.
        /// </summary>
        public KeyStruct[,] key;
    }
    /// <summary>
    /// Every key carries all three sub-structs (mod, prog, media), whatever value mode holds.
    /// </summary>
    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
        public MediaKeyStruct media;
    }

    // 键值类型定义
    public enum KEY_PROG_INDEX
    {
        /// <summary>
        /// These are byte offsets into a key-programming packet, and many members share a value.
        /// For example KEY_TYPE, KEY_STEP and MEIDA_BYTE are all 6. Members with equal values can't
        /// be told apart at run time, and a switch can't list two of them as separate cases.
        /// </summary>
        PACK_HEAD = 0x00,
        MASTER,
        KEY_CMD_TYPE,
        KEY_ALL_STEP = 0x12,
        /// <summary>
        /// Implicit values restart from here, so KEY_COL is 4, KEY_MODE 5 and KEY_TYPE 6, even
        /// though KEY_ALL_STEP above is 0x12.
        /// </summary>
        KEY_ROW = 0x03,
        KEY_COL,
        //组合键设置
        KEY_MODE,
        KEY_TYPE,
        DES_ROW = 0x07,
        DES_COL,
        DES_MOUSE_BUTTON,
        /// <summary>
        /// DES_MOUSE_X and DES_MOUSE_Y each span two bytes (0x0A–0x0B and 0x0C–0x0D), and the wheel
        /// byte follows at 0x0E.
        /// </summary>
        DES_MOUSE_X = 0x0A,
        DES_MOUSE_Y = 0x0C,
        DES_MOUSE_WHEEL = 0x0E,
        MODE = 0x0F,
        /// <summary>
        /// This takes the value after MODE, which is 0x10.
        /// </summary>
        KEY_HOT_INTERVAL,//0x10
        /// <summary>
        /// KEY_STEP spans bytes 6–7 because KEY_IS_ROLL starts at 8, and KEY_ROLL_DELAY starts at
        /// 10 after the PROG_NULL byte at 9.
        /// </summary>
        KEY_STEP = 6,
        KEY_IS_ROLL = 8,
        PROG_NULL = 9,
        KEY_ROLL_DELAY = 10,
        MEIDA_BYTE = 0x06,
        /// <summary>
        /// These are 7, 8 and 9. MEIDA_UP_CLEAR shares 8 with KEY_IS_ROLL, and MEIDA_NULL shares 9
        /// with PROG_NULL.
        /// </summary>
        MEIDA_DATA, MEIDA_UP_CLEAR, MEIDA_NULL,
    }

    // 一体式的方案
    public enum MASTER_CMD
    {
        /// <summary>
        /// The five CRC codes 0xC1–0xC5 hold the same values as INIT_CMD's *_CRC_INIT members.
        /// </summary>
        KEY_M1_CRC = 0xC1,
        KEY_M2_CRC = 0xC2,
        KEY_M3_CRC = 0xC3,
        KEY_M4_CRC = 0xC4,
        ME_CRC = 0xC5,
        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,
        DEV = 0x02,  // 全局设置
        /// <summary>
        /// KEY_LAYER is declared out of numeric order, and its 0x0C equals INIT_CMD.LAYER_KEY_INIT.
        /// </summary>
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
    /// Each value is a different single bit (0x02, 0x04, 0x08).
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,  // 快速连接
        HAND = 0x04,  // 读驱动状态
        MASTER_PROC = 0x08,
    }

    /// <summary>
    /// DEV_MODE through KEY_DELAY take one byte each at offsets 2–9. ME_ARGB_SPEED and
    /// ME_SPREAD_SPEED take two bytes each, which is why the next members jump to 0x0C and 0x0E.
    /// DevCfg declares its fields in this order with matching widths, from devMode to
    /// mtGradientSpeed.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD = 0x00, MASTER,
        DEV_MODE, KEY_MEM_NUM, BRIGHT, LIGHT_MODE, MC_BRIGHT, MC_IS_SYNC, MULTIPLEX_CONFIG, KEY_DELAY,
        ME_ARGB_SPEED = 0x0A, ME_SPREAD_SPEED = 0x0C, MT_BREATH_SPEED = 0x0E, MT_GRADIENT_SPEED = 0x0F,
        FN_MB_MODE = 0x11, FN_MC_MODE = 0x13,
    }

    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD, MASTER, KEY_LAYER, KEY_LAYER1_ACTIVE, LAYER_KEY_ROW, LAYER_KEY_COL
    }

    public enum FAST_CONN_CMD_INDEX
    {
        /// <summary>
        /// The EQ bytes here follow MB_Eq's field order. The two speeds take two bytes each (0x05
        /// and 0x07), then come the count at 0x09 and main gain at 0x0A. The six spec gains run
        /// from 0x0B to 0x10, so FC_LIGHT_SYNC_ACTIVE lands at 0x0B + 6 = 0x11.
        /// </summary>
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
        /// <summary>
        /// The total and current pack counts each span two bytes (0x03–0x04 and 0x05–0x06), the
        /// last pack size is the single byte 0x07, and payload starts at INIT_DATA, 0x08.
        /// </summary>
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
        /// <summary>
        /// Slaves 3 and 4 use 0xB2–0xB5 instead of following 0x05, because 0x06–0x0B already belong
        /// to MB_INIT through MA_INIT.
        /// </summary>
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
        /// These run consecutively from 0 to 4.
        /// </summary>
        MB_INIT_CMD = 0x00, MT_INIT_CMD, ME_INIT_CMD, MEC_SEQ_INIT_CMD, EQ_INIT_CMD,
    }
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 0x02,
    }

    /// <summary>
    /// A CRC reply carries the layer byte at 2 and the value starting at 3.
    /// </summary>
    public enum CRC_INDEX
    {
        CRC_LAYER = 0x02,
        CRC_VALUE = 0x03,
    }
    /// <summary>
    /// Because it inherits INotifyPropertyChanged, an implementer can raise PropertyChanged so that
    /// listeners learn when IsPlaying changes.
    /// </summary>
    public interface ISoundPlayer : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }

    /// <summary>
    /// The first eight bytes (devMode through keyDelay) line up with DEV_INDEX offsets 2–9, and the
    /// two ushort speeds line up with the two-byte slots at 0x0A and 0x0C.
    /// </summary>
    public struct DevCfg
    {
        public byte devMode, keyMemNum, bright, light_mode;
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
        /// <summary>
        /// SPEED1 and SPEED2 each take two bytes (0x03–0x04 and 0x05–0x06), then come the
        /// custom-colour flag at 0x07 and R, G, B at 8, 9 and 10.
        /// </summary>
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
        /// <summary>
        /// This is the only member below OPEN, at 0x01. EQ_EXT_RESET takes 0x1E, the value that
        /// other page enums use for SUB_CLOSE_OVER.
        /// </summary>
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
        /// <summary>
        /// Modes count up from 1, so WIND is 9, and 0 is not a named mode.
        /// </summary>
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
    public enum MB_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE,
        SPEED1 = 0x03,
        SPEED2 = 0x05,
        IS_CUSTOM_RGB = 0x07,
        R, G, B,
        /// <summary>
        /// The EQ fields reuse offsets 7–10, which also belong to IS_CUSTOM_RGB and R, G, B. Which
        /// set applies depends on the mode carried in the packet.
        /// </summary>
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

    // 圆环
    public enum MixCirclePageCmd
    {
        OPEN = 0x10,  // 打开
        /// <summary>
        /// The order here is not the order of MC_MODE_CMD. Subtracting 0x10 gives the right mode
        /// only from MC_STAR (0x16 → 6) onward: MC_APM_STREAM is 0x11, but APM_STREAM is 2.
        /// </summary>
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
    public enum MC_INDEX : uint
    {
        /// <summary>
        /// MODE sits at 0x03 with no member at 0x02. SPEED1 and SPEED2 take two bytes each (0x04
        /// and 0x06), so IS_CUSTOM_RGB falls at 0x08 and R, G, B at 9, 10 and 11.
        /// </summary>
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



    // 顶光和底光、灯效 公共
    public struct MixTop
    {
        public MT_Led[,] led;//[Mouse_Def.ROW_COUNT][Mouse_Def.COL_COUNT];
    }
    public struct MT_Led
    {
        /// <summary>
        /// Each LED stores both a normally colour and a breath colour, whichever mode is selected.
        /// </summary>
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
        /// <summary>
        /// The nine MB_MODE_CMD modes each have a slot in this struct: eq, normally and breath have
        /// their own structs, and the six MB_Light fields cover the remaining six modes.
        /// </summary>
        public byte mode;
        public byte nullA;
        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient, stream, star, roll, ripple, wind;//iron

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
        /// <summary>
        /// The gains are signed bytes, so they can hold negative values down to -128. There are six
        /// spec gains, matching the six FAST_CONN bytes 0x0B–0x10.
        /// </summary>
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
        /// <summary>
        /// Breath keeps only one speed, unlike MB_Light, which holds two.
        /// </summary>
        public ushort speed1;
    }

}
