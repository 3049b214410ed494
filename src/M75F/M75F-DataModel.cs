/*
 * Fixes the M75F protocol as numbers and layouts. Index enums (ME_INDEX, SEQ_INDEX, MT_INDEX,
 * MA_INDEX, MB_INDEX, MC_INDEX, MW_INDEX) give byte positions inside a packet, each starting with
 * PACK_HEAD at 0 and MASTER at 1; a gap between neighbouring values marks a multi-byte field. The
 * mode-command enums pair with aggregate structs (MixButtom, MixCircle, MixWheel) that keep one
 * settings record per lighting mode. The page-command enums hold open, close and action codes. The
 * file has no methods or state.
 */
using System;

namespace RenraDex.Keyboard.M75F
{
    #region 协议定义
    /// <summary>
    /// 数据结构地址偏移量
    /// </summary>
    public enum ME_OFFSET
    {
        /// <summary>
        /// 12 is the byte total of MixEnterStruct's fixed fields ahead of its key array: crc_value
        /// 4 + allStep 2 + five mode/colour bytes + one spacer = 12.
        /// </summary>
        INIT_STRUCT_OFFSET = 12,
    }

    /// <summary>
    /// 按键灯效层数据定义
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD = 0,                                          //帧类型
        MASTER = 1,                                             //控制类型
        ME_CMD = 2,                                             //按键控制灯效命令
        /// <summary>
        /// Index 4 is unassigned, so the total step count spans two bytes (3–4) before KEY_COL at
        /// 5.
        /// </summary>
        ME_ALL_STEP = 3,                                        //按键层流程总步数
        /// <summary>
        /// Column comes before row in this packet, while KEY_PROG_INDEX in M96F puts row first, so
        /// take the order from each enum.
        /// </summary>
        KEY_COL = 5,                                            //按键列索引
        KEY_ROW = 6,                                            //按键行索引
        /// <summary>
        /// Bytes 7–12 carry locked, mode, isCustomRGB, r, g, b in ME_KeyStruct's field order,
        /// skipping its spacers nullA and nullB.
        /// </summary>
        IS_LOCK = 7,                                            //加锁标志
        MODE = 8,                                               //模式 1.单灯模式 2.整体灯模式 3.激光模式 4.水波模式 5.自定义模式
        IS_CUSTOM_RGB = 9,                                      //随机颜色模式
        LED_R = 10,                                             //RGB_R
        LED_G = 11,                                             //RGB_G
        LED_B = 12,                                             //RGB_B
        IS_ROLL = 13,                                           //自定义模式下是否循环数据
        /// <summary>
        /// Bytes 14–17 are left before STEP at 18, four bytes, matching the 32-bit rollDelay in
        /// ME_CustomStruct.
        /// </summary>
        ROLL_DELAY = 14,                                        //自定义模式下滚动延时时间
        STEP = 18,                                              //一个按键流程编辑的数据
    }

    /// <summary>
    /// 按键灯光数据结构
    /// </summary>
    public struct ME_KeyStruct
    {
        /// <summary>
        /// The eight leading bytes plus the 24-byte custom record make one key record 32 bytes.
        /// </summary>
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;

        public byte r;
        public byte g;
        public byte b;

        public ME_CustomStruct custom;
    }

    /// <summary>
    /// Totals 24 bytes: isMulti and isRoll 1 each, step 2, rollDelay 4, and four private 32-bit
    /// spacers 16.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
        private uint _nullA;
        private uint _nullB;
        private uint _nullC;
        private uint _nullD;
    }

    /// <summary>
    /// 按键灯光模式
    /// </summary>
    public enum ME_MODE
    {
        /// <summary>
        /// Same numbers as ME_MODE_CMD, so a value casts between the two enums unchanged.
        /// </summary>
        SINGLE = 1,                 //单灯模式
        AREA = 2,                   //整体灯模式
        LAZER = 3,                  //激光模式
        RIPPLE = 4,                 //水波模式
        CUSTOM = 5                  //自定义模式
    }

    public enum ME_MODE_CMD
    {
        SINGLE = 1,                 //单灯模式
        AREA = 2,                   //整体灯模式
        LAZER = 3,                  //激光模式
        RIPPLE = 4,                 //水波模式
        CUSTOM = 5                  //自定义模式
    }

    /// <summary>
    /// 多段序列指令集合
    /// </summary>
    public enum SEQ_INDEX
    {
        /// <summary>
        /// Header for data sent over several packets: total pack count (3–4) and current pack
        /// number (5–6) take two bytes each, and LAST_PACK_STEP is one byte at 7.
        /// </summary>
        PACK_HEAD = 0,
        MASTER = 1,
        SEQ_CMD = 2,
        ALL_PACK_CNT = 3,
        CUR_PACK_NUM = 5,
        LAST_PACK_STEP = 7,
        KEY_COL = 8,
        KEY_ROW = 9,
        /// <summary>
        /// ALL_STEP spans 10–11 and STEP_INTERVAL 12–15, so a step's own fields begin at 16.
        /// </summary>
        ALL_STEP = 10,
        STEP_INTERVAL = 12,
        STEP_TYPE = 16,
        STEP_COL = 17,
        STEP_ROW = 18,
        /// <summary>
        /// Shares 17 with STEP_COL, so the bytes from 17 hold either key coordinates or mouse data.
        /// Because of the duplicate value, Enum.ToString on 17 may return either name.
        /// </summary>
        STEP_MOUSE = 17,
        STEP_STATUS = 19,
    }

    public enum MT_MODE_CMD
    {
        NORMALLY = 1,
        BREATH = 2,
        GRADIENT = 3,
    }

    /// <summary>
    /// 单灯模式指令集
    /// </summary>
    public enum MT_CMD
    {
        SINGLE = 1,               //单灯模式
        ROW = 2,                  //行灯模式
        WASD = 3,                 //WASD模式
        ARROW = 4,                //上下左右模式
        ALL_SET = 5,              //所有设置
        ALL_RESET = 6,            //所有重置
        ALL_DATA_START = 7,       //所有数据流程
        ALL_DATA_GET = 8          //获取数据
    }

    /// <summary>
    /// DIY RGB的RGB颜色
    /// </summary>
    [Serializable]
    public struct MT_Light
    {
        /// <summary>
        /// a, r, g, b sit at MT_INDEX.A–B (7–10) in this same order.
        /// </summary>
        public byte a;
        public byte r;
        public byte g;
        public byte b;
    }

    /// <summary>
    /// 按键灯光数据结构
    /// </summary>
    [Serializable]
    public struct MT_Led
    {
        /// <summary>
        /// actived and mode map to MT_INDEX.ACTIVE (5) and MODE (6), followed by the normally
        /// colour at 7–10; the breath colour has no separate index in MT_INDEX.
        /// </summary>
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }

    /// <summary>
    /// 单灯键设置/快捷键设置数据结构
    /// </summary>
    public struct ModeKeyStruct
    {
        public byte type;                   //主控制器类型：0 控制键盘 1 控制鼠标
        public byte keyRow;                 //控制端行号
        public byte keyCol;                 //控制端列号

        //控制鼠标
        public byte mouseButton;            //目标鼠标键值
        /// <summary>
        /// Both are 16-bit. In KEY_PROG_INDEX they take bytes 11–12 and 13–14, overlapping DES_COL
        /// at 11, so keyboard and mouse targets share the same packet bytes.
        /// </summary>
        public ushort mouseX;               //目标鼠标X轴偏移量
        public ushort mouseY;               //目标鼠标Y轴偏移量
        public byte mouseWheel;             //目标鼠标滚轮

        public byte mode;
        /// <summary>
        /// 16-bit; in KEY_PROG_INDEX it follows MODE (16) as KEY_HOT_INTERVAL from 17.
        /// </summary>
        public ushort interval;
    }

    /// <summary>
    /// 按键编程数据结构
    /// </summary>
    public struct ProgKeyStruct
    {
        public ushort step;                 //每个按键流程设置的总步数
        public byte isRoll;                 //是否循环执行
        public byte isComboMode;            //是否组合键执行
        public ushort rollDelay;            //循环执行延时
        /// <summary>
        /// The fields total 2+1+1+2+1+1 = 8 bytes, and the six private words add 24, giving a
        /// 32-byte record.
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

    /// <summary>
    /// 多媒体数据存储结构
    /// </summary>
    public struct MediaKeyStruct
    {
        /// <summary>
        /// Sent at MEIDA_BYTE (9) and MEIDA_DATA (10) of KEY_PROG_INDEX.
        /// </summary>
        public byte index;                  //多媒体索引
        public byte data;                   //多媒体键值
    }

    public enum MA_INDEX
    {
        /// <summary>
        /// SPEED1 and SPEED2 take two bytes each (3–4, 5–6); the colour flag and r, g, b follow at
        /// 7–10.
        /// </summary>
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        SPEED1 = 3,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R = 8,
        G = 9,
        B = 10,
    }

    public enum MA_LaserPageCmd
    {
        /// <summary>
        /// Every page-command enum in this file uses OPEN = 0x10. CLOSE is 0x1F everywhere except
        /// MixButtomPageCmd (0xEF) and MixCirclePageCmd (0xFF).
        /// </summary>
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER = 2,
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public struct MB_Associate
    {
        public byte mode;
        private byte _nullA;
        private byte _nullB;
        private byte _nullC;
    }

    public enum MB_AssociateAddPageCmd
    {
        OPEN = 0x10,
        SELECT_FILE = 0x12,
        CANCEL = 0x13,
        CLOSE = 0x1F,
    }

    public enum MB_AssociatePageCmd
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

    public enum MB_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public struct MB_Breath
    {
        /// <summary>
        /// 8 bytes in all. MB_INDEX sends dir (3), then the speeds (4–7), then the colour (8–11),
        /// so packet order differs from this field order.
        /// </summary>
        public byte dir;
        public byte nullA;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_BumpPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_CrossPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_DonutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;
        /// <summary>
        /// The speeds and gains line up with FAST_CONN_CMD_INDEX in M96F: stream speed 5–6, effect
        /// speed 7–8, count 9, main gain 10, six effect gains 11–16.
        /// </summary>
        public ushort stream_speed;
        public ushort spec_speed;
        public byte spec_count;
        /// <summary>
        /// Gains are sbyte, ranging −128 to 127; a raw byte of 0xFF reads as −1.
        /// </summary>
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }

    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// These codes sit below OPEN (0x10), and TEST_ADD is 0xE0, outside the 0x10–0x1F span of
        /// the other page codes.
        /// </summary>
        SET_RECORD_DEVICE = 0x01,
        STYLE_DYANMIC = 0x02,
        STYLE_SLOW = 0x03,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,
        TEST_ADD = 0xE0,
    }

    public enum MB_FpsPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_HelixPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        DIR = 3,
        /// <summary>
        /// SPEED1 (4–5) and SPEED2 (6–7) are two bytes each, matching MB_Light's 16-bit speeds.
        /// </summary>
        SPEED1 = 4,
        SPEED2 = 6,
        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11,
        /// <summary>
        /// The EQ names reuse bytes 8–11 that the colour names also claim, so the meaning depends
        /// on the mode at byte 2.
        /// </summary>
        EQ_MODE = 8,
        EQ_BUTTOM_MODE = 9,
        EQ_MAIN_GAIN = 10,
        EQ_SPEC_GAIN = 11,
    }

    public enum MB_LadderPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// 8 bytes with two 16-bit speeds, against MB_Breath's one. MixButtom uses it for gradient,
    /// star and wind.
    /// </summary>
    public struct MB_Light
    {
        public byte dir;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
        public ushort speed2;
    }

    public enum MB_LovePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_MODE_CMD
    {
        /// <summary>
        /// Codes 1–23 follow the same order as MixButtom's per-mode fields (eq first, helix last);
        /// NONE and DARK have no field there.
        /// </summary>
        NONE = 0,
        EQ = 1,
        NORMALLY = 2,
        BREATH = 3,
        GRADIENT = 4,
        STREAM = 5,
        STAR = 6,
        ROLL = 7,
        RIPPLE = 8,
        WIND = 9,
        WAVE = 10,
        LADDER = 11,
        RAIN = 12,
        ASSOCIATE = 13,
        CROSS = 14,
        BUMP = 15,
        WV = 16,
        ROTATION = 17,
        BLINK = 18,
        DONUT = 19,
        LOVE = 20,
        MOBA = 21,
        FPS = 22,
        HELIX = 23,
        DARK = 254,
    }

    public enum MB_MobaPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RainPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RotationPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_WavePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_WvPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BumpPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_HorsePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        /// <summary>
        /// Byte 2 is unnamed, so MODE sits at 3. The speeds (4–7) come before the colour (8–11),
        /// the reverse of MC_Light's field order.
        /// </summary>
        MODE = 3,
        SPEED1 = 4,
        SPEED2 = 6,
        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11,
    }

    public enum MC_LazerPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public struct MC_Light
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
        public ushort speed2;
    }

    public enum MC_MODE_CMD
    {
        APM_GRADIENT = 1,
        APM_STREAM = 2,
        BREATH = 3,
        GRADIENT = 4,
        STREAM = 5,
        STAR = 6,
        NORMALLY = 7,
        BLINK = 8,
        APM_REPTILE = 9,
        TIMER = 10,
        BUMP = 11,
        LAZER = 12,
        HORSE = 13,
    }

    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_TimerPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum ME_CustomPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        MOUSE_HOOK_PAUSE = 0x14,
        MOUSE_HOOK_RESUME = 0x15,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F,
    }

    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    public enum MT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        CMD_TYPE = 2,
        COL = 3,
        ROW = 4,
        ACTIVE = 5,
        MODE = 6,
        A = 7,
        R = 8,
        G = 9,
        B = 10,
    }

    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    public enum MW_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MW_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MW_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MW_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public struct MW_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        /// <summary>
        /// Speeds here are single bytes, while MB_Light and MC_Light use 16-bit speeds; the record
        /// is 6 bytes.
        /// </summary>
        public byte speed1;
        public byte nullA;
    }

    public enum MW_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MW_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MW_INDEX
    {
        /// <summary>
        /// Every offset equals its MC_INDEX counterpart.
        /// </summary>
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 3,
        SPEED1 = 4,
        SPEED2 = 6,
        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11,
    }

    public struct MW_Light
    {
        public byte speed1;
        public byte speed2;
    }

    public enum MW_MODE_CMD
    {
        BREATH = 1,
        GRADIENT = 2,
        STREAM = 3,
        STAR = 4,
        NORMALLY = 5,
        BLINK = 6,
        APM_REPTILE = 7,
        TWINS = 8,
        /// <summary>
        /// ROTATE jumps from 8 to 15, so a mode code is not the position of its record in MixWheel.
        /// </summary>
        ROTATE = 15,
    }

    public enum MW_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MW_RotatePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MW_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MW_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MW_TwinsPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MediaModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public struct MixButtom
    {
        /// <summary>
        /// With eq 14 bytes, normally and associate 4 each, and twenty 8-byte records, the struct
        /// totals 2 + 14 + 8 + 160 = 184 bytes.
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

    public enum MixButtomPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// The mode codes fill 0x11–0x27 and pass 0x1F (MB_BUMP), so the two sub-close codes and
        /// CLOSE use 0xED–0xEF instead.
        /// </summary>
        MB_EQ = 0x11,
        MB_BREATH = 0x12,
        MB_STREAM = 0x13,
        MB_STAR = 0x14,
        MB_NORMALLY = 0x15,
        MB_GRADIENT = 0x16,
        MB_ROLL = 0x17,
        MB_RIPPLE = 0x18,
        MB_WIND = 0x19,
        MB_WAVE = 0x1A,
        MB_LADDER = 0x1B,
        MB_RAIN = 0x1C,
        MB_ASSOCIATE = 0x1D,
        MB_CROSS = 0x1E,
        MB_BUMP = 0x1F,
        MB_WV = 0x20,
        MB_ROTATION = 0x21,
        MB_BLINK = 0x22,
        MB_DONUT = 0x23,
        MB_LOVE = 0x24,
        MB_MOBA = 0x25,
        MB_FPS = 0x26,
        MB_HELIX = 0x27,
        SUB_CLOSE = 0xED,
        SUB_CLOSE_OVER = 0xEE,
        CLOSE = 0xEF,
    }

    public struct MixCircle
    {
        public byte mode;
        public byte nullA;
        /// <summary>
        /// The fields are not in MC_MODE_CMD order: breath (code 3) comes first and apmGradient
        /// (code 1) fifth, so map a mode to its record by name. Thirteen 8-byte records plus two
        /// bytes make 106 bytes.
        /// </summary>
        public MC_Light breath;
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;
        public MC_Light apmStream;
        public MC_Light normally;
        public MC_Light blink;
        public MC_Light apm_reptile;
        public MC_Light timer;
        public MC_Light bump;
        public MC_Light lazer;
        public MC_Light horse;
    }

    public enum MixCirclePageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// The mode codes reach 0x1D, so the closing codes move to 0xFD–0xFF. Page order here (APM
        /// stream first) also differs from MC_MODE_CMD.
        /// </summary>
        MC_APM_STREAM = 0x11,
        MC_STREAM = 0x12,
        MC_APM_GRADIENT = 0x13,
        MC_BREATH = 0x14,
        MC_GRADIENT = 0x15,
        MC_STAR = 0x16,
        MC_NORMALLY = 0x17,
        MC_BLINK = 0x18,
        MC_APM_REPTILE = 0x19,
        MC_TIMER = 0x1A,
        MC_BUMP = 0x1B,
        MC_LAZER = 0x1C,
        MC_HORSE = 0x1D,
        SUB_CLOSE = 0xFD,
        SUB_CLOSE_OVER = 0xFE,
        CLOSE = 0xFF,
    }

    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE = 0x11,
        AREA = 0x12,
        LAZER = 0x13,
        RIPPLE = 0x14,
        PROG = 0x15,
        IMPORT = 0x18,
        EXPORT = 0x19,
        RESET = 0x1A,
        LOCK = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public struct MixEnterStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        private byte _nullA;
        /// <summary>
        /// A 2-D array is a reference: it is null in a default struct and must be allocated before
        /// indexing. Copies of the struct share the same key records.
        /// </summary>
        public ME_KeyStruct[,] key;
    }

    public struct MixTop
    {
        /// <summary>
        /// Like MixEnterStruct.key: null until allocated, and shared between copies of the struct.
        /// </summary>
        public MT_Led[,] led;
    }

    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY = 0x11,
        BREATH = 0x12,
        GRADIENT = 0x13,
        IMPORT = 0x18,
        EXPORT = 0x19,
        RESET = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public struct MixWheel
    {
        /// <summary>
        /// The records follow MW_MODE_CMD order (breath 1 … rotate 15), mixing 6-byte MW_Breath and
        /// 2-byte MW_Light records.
        /// </summary>
        public byte multi_mode;
        public byte nullA;
        public MW_Breath breath;
        public MW_Light gradient;
        public MW_Light stream;
        public MW_Light star;
        public MW_Breath normally;
        public MW_Breath blink;
        public MW_Breath apm_reptile;
        public MW_Breath twins;
        public MW_Breath rotate;
    }

    public enum MixWheelPageCmd
    {
        OPEN = 0x10,
        /// <summary>
        /// 0x11 and 0x13 are unassigned.
        /// </summary>
        MW_STREAM = 0x12,
        MW_BREATH = 0x14,
        MW_GRADIENT = 0x15,
        MW_STAR = 0x16,
        MW_NORMALLY = 0x17,
        MW_BLINK = 0x18,
        MW_APM_REPTILE = 0x19,
        MW_TWINS = 0x1A,
        MW_ROTATE = 0x1B,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    public enum NaviPageCMD
    {
        /// <summary>
        /// The values are not sorted (MIX_WHEEL 0x18, COMBO_KEY_PROG 0x17), and SETTING through
        /// TEST use 0xAA–0xFF.
        /// </summary>
        NULL = 0x00,
        OPEN = 0x10,
        KEY_PROG = 0x11,
        MIX_BUTTOM = 0x12,
        MIX_ATTACH = 0x13,
        MIX_TOP = 0x14,
        MIX_ENTER = 0x15,
        MIX_CIRCLE = 0x16,
        MIX_WHEEL = 0x18,
        COMBO_KEY_PROG = 0x17,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
        SETTING = 0xAA,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        LANGUAGE = 0xFD,
        ABOUT = 0xFE,
        TEST = 0xFF,
    }

    public enum PROG_CMD
    {
        PROG_SINGE_SET = 1,
        PROG_SINGE_RESET = 2,
        PROG_ALL_SET = 3,
        PROG_ALL_RESET = 4,
        PROG_ALL_DATA_START = 5,
        PROG_ALL_DATA_GET = 6,
    }

    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F,
    }

    public enum SettingPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
        DC = 0x21,
        DC_PLUS = 0x22,
        PWM = 0x23,
        Unfocus = 0x24,
    }

    public enum conn_mode_t
    {
        USB_MODE = 0x0F,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01,
    }

    public struct indicator_led_t
    {
        public byte nullA;
        public byte r;
        public byte g;
        public byte b;
    }

    public struct indicator_t
    {
        public indicator_led_t[] led;
    }

    public struct layer_key_t
    {
        /// <summary>
        /// 4 bytes. KEY_LAYER_CONFIG_INDEX in M96F sends an active flag, then row and col at 3–5 in
        /// this order; is_up_trig has no index there.
        /// </summary>
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;
    }

    public enum power_mode_t
    {
        /// <summary>
        /// 0xF0 also has the 0x10 bit set (0xF0 &amp; 0x10 = 0x10), so masking with POWER_MODE_BIT
        /// alone does not tell POWER_INVALID from LOW_POWER_MODE.
        /// </summary>
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10,
    }
    #endregion
}
