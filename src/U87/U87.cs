/*
 * Defines the byte-level vocabulary of a keyboard protocol for lighting and key programming. Index
 * enums give byte offsets inside a command packet, with PACK_HEAD at 0 and MASTER at 1. Command
 * enums give mode values and per-page action codes. The structs are Sequential with Pack = 1, so
 * each one's marshaled size is the plain sum of its fields. Nothing here runs. The numeric values
 * and the order of the struct fields are what fix the bytes, so editing either changes the wire
 * format.
 */
using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U87
{

    // MB : Main Button

    public enum MB_BumpPageCmd : int
    {
        /// <summary>
        /// Most *PageCmd enums here share OPEN = 0x10 and CLOSE = 0x1F. That leaves 0x11–0x1E for
        /// page-specific actions.
        /// </summary>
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
    /// This enum also has values below OPEN (0x01–0x03) and one above CLOSE (TEST_ADD = 0xE0). A
    /// range check from OPEN to CLOSE therefore misses four of its members.
    /// </summary>
    public enum MB_EqPageCmd : int
    {
        OPEN = 0x10,

        SET_RECORD_DEVICE = 0x01,

        STYLE_DYANMIC = 0x02,

        STYLE_SLOW = 0x03,

        EQ_EXT_RESET = 0x1E,

        CLOSE = 0x1F,

        TEST_ADD = 0xE0,
    }

    public enum MB_FpsPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_GradientPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_HelixPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// SPEED1 at 0x04 and SPEED2 at 0x06 leave two bytes each, which matches the UInt16 speeds of
    /// MB_Light. EQ_MODE through EQ_SPEC_GAIN reuse bytes 8–11, the same bytes as IS_CUSTOM_RGB, R,
    /// G and B. A packet can therefore carry either the colour fields or the EQ fields in those
    /// bytes, not both.
    /// </summary>
    public enum MB_INDEX : int
    {
        PACK_HEAD = 0x00,

        MASTER = 0x01,

        MODE = 0x02,

        DIR = 0x03,

        SPEED1 = 0x04,

        SPEED2 = 0x06,

        IS_CUSTOM_RGB = 0x08,

        R = 0x09,

        G = 0x0A,

        B = 0x0B,

        EQ_MODE = 8,
        EQ_BUTTOM_MODE = 9,
        EQ_MAIN_GAIN = 10,
        EQ_SPEC_GAIN = 11,
    }

    /// <summary>
    /// Packed to 14 bytes: 1 + 1 + 2 + 2 + 1 + 1 + 6. The gains are signed bytes, so each ranges
    /// from -128 to 127.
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

    public enum MB_LadderPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Packed to 8 bytes: dir, three colour bytes, then two UInt16 speeds at offsets 4 and 6.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MB_Light
    {

        public byte dir;

        public byte r, g, b;

        public UInt16 speed1, speed2;
    }

    public enum MB_LovePageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Values 0x01–0x17 run in the same order as the sub-records of MixButtom, from eq to helix.
    /// NONE and DARK have no field there.
    /// </summary>
    public enum MB_MODE_CMD : int
    {
        NONE = 0x00,
        EQ = 0x01,
        NORMALLY = 0x02,
        BREATH = 0x03,
        GRADIENT = 0x04,
        STREAM = 0x05,
        STAR = 0x06,
        ROLL = 0x07,
        RIPPLE = 0x08,
        WIND = 0x09,
        WAVE = 0x0A,
        LADDER = 0x0B,
        RAIN = 0x0C,
        ASSOCIATE = 0x0D,
        CROSS = 0x0E,
        BUMP = 0x0F,
        WV = 0x10,
        ROTATION = 0x11,
        BLINK = 0x12,
        DONUT = 0x13,
        LOVE = 0x14,
        MOBA = 0x15,
        FPS = 0x16,
        HELIX = 0x17,

        DARK = 0xFE,
    }

    public enum MB_MobaPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MB_Normally
    {

        public byte isCustomRGB;

        public byte r, g, b;
    }

    public enum MB_NormallyPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RainPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RipplePageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RollPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_RotationPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// This struct has no StructLayout attribute, so it gets default sequential layout with normal
    /// alignment. Its fields still total 8 bytes, and speed1 at offset 6 is already two-byte
    /// aligned, so no padding appears. A change that pushes speed1 to an odd offset would add a
    /// padding byte.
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

    public enum MB_StarPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_StreamPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_WavePageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_WindPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MB_WvPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    // MC : Main Circle


    public enum MC_ApmGradientPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_ApmReptilePageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_ApmStreamPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BlinkPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BreathPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_BumpPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_GradientPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_HorsePageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Offset 0x02 has no name here and MODE sits at 0x03, whereas MB_INDEX uses both bytes. The
    /// speed, custom-colour and RGB offsets are the same as in MB_INDEX.
    /// </summary>
    public enum MC_INDEX : int
    {
        PACK_HEAD = 0x00,

        MASTER = 0x01,

        // 如果为0xFF 说明开启硬件灯效
        MODE = 0x03,

        SPEED1 = 0x04,

        SPEED2 = 0x06,

        IS_CUSTOM_RGB = 0x08,

        R = 0x09,

        G = 0x0A,

        B = 0x0B,
    }

    public enum MC_LazerPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// 8 bytes, the same size as MB_Light, with isCustomRGB in the first byte where MB_Light has
    /// dir.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MC_Light
    {

        public byte isCustomRGB;

        public byte r, g, b;

        public UInt16 speed1, speed2;
    }

    /// <summary>
    /// These values follow neither the field order of MixCircle nor the order of MixCirclePageCmd.
    /// MixCircle starts with breath, which is mode 0x03. Convert between the three by name, not by
    /// arithmetic.
    /// </summary>
    public enum MC_MODE_CMD : int
    {
        APM_GRADIENT = 0x01,
        APM_STREAM = 0x02,
        BREATH = 0x03,
        GRADIENT = 0x04,
        STREAM = 0x05,
        STAR = 0x06,
        NORMALLY = 0x07,
        BLINK = 0x08,
        APM_REPTILE = 0x09,
        TIMER = 0x0A,
        BUMP = 0x0B,
        LAZER = 0x0C,
        HORSE = 0x0D,
    }

    public enum MC_NormallyPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_StarPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_StreamPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum MC_TimerPageCmd : int
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    // ME : Main Enter

    // SubPageCMD
    public enum ME_CustomPageCMD : int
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

    /// <summary>
    /// Packed to 24 bytes: two flag bytes, a UInt16 step, a UInt32 rollDelay, then four private
    /// UInt32 fields. Nothing shown writes those four fields, so they stay zero in instances built
    /// in code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ME_CustomStruct
    {
        public byte isMulti, isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
        UInt32 nullA;
        UInt32 nullB;
        UInt32 nullC;
        UInt32 nullD;
    }

    /// <summary>
    /// ME_ALL_STEP spans 0x03–0x04. ROLL_DELAY spans 0x0E–0x11, four bytes matching the UInt32
    /// rollDelay of ME_CustomStruct, and STEP follows at 0x12.
    /// </summary>
    public enum ME_INDEX : int
    {
        PACK_HEAD = 0x00,

        MASTER = 0x01,

        ME_CMD = 0x02,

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
        STEP = 0x12,

    }

    /// <summary>
    /// Packed to 32 bytes: lock, mode, two spare bytes, custom-colour flag and RGB (8 bytes), then
    /// the 24-byte ME_CustomStruct. The listed mode values 0x01–0x05 match ME_MODE, but 0x00 has no
    /// ME_MODE member.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ME_KeyStruct
    {

        // 如果是上锁按键 手动过滤
        public byte locked;

        /*
            0x00  关闭模式
            0x01  普通模式
            0x02  区域模式
            0x03  激光模式
            0x04  波纹模式
            0x05  自定义模式

        */
        public byte mode;

        public byte nullA;

        public byte nullB;

        public byte isCustomRGB;

        // 000000-FFFFFF
        public byte r, g, b;

        // 自定义模式数据
        public ME_CustomStruct custom;
    }

    public enum ME_MODE : int
    {

        SINGLE = 0x01,

        AREA = 0x02,

        LAZER = 0x03,

        RIPPLE = 0x04,

        CUSTOM = 0x05,
    }

    // 这个枚举无用了
    public enum ME_MODE_CMD : int
    {

        SINGLE = 0x01,

        AREA = 0x02,

        LAZER = 0x03,

        RIPPLE = 0x04,

        CUSTOM = 0x05,
    }

    public enum ME_NormalPageCMD : int
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,

    }

    /// <summary>
    /// 0x0C equals the 12 bytes of MixEnterStruct before its key array: 4 + 2 + 1 + 1 + 3 + 1.
    /// </summary>
    public enum ME_OFFSET : int
    {
        INIT_STRUCT_OFFSET = 0x0C,
    }

    // SubPageCMD

    public enum ME_SinglePageCMD : int
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,
    }

    // MT : Main Top

    public enum MT_CMD : int
    {
        SINGLE = 0x01,
        ROW = 0x02,
        WASD = 0x03,
        ARROW = 0x04,
        ALL_SET = 0x05,
        ALL_RESET = 0x06,
        ALL_DATA_START = 0x07,
        ALL_DATA_GET = 0x08,
    }

    /// <summary>
    /// ACTIVE and MODE carry one MT_Led's actived and mode bytes. A, R, G and B follow in MT_Light
    /// order. The index names only one colour group, although an MT_Led holds two.
    /// </summary>
    public enum MT_INDEX : int
    {

        PACK_HEAD = 0x00,


        MASTER = 0x01,

        // 命令类型
        CMD_TYPE = 0x02,

        // 列指示
        COL = 0x03,

        // 行指示
        ROW = 0x04,

        // 激活?
        ACTIVE = 0x05,

        // 模式
        /*
            0x00 没有灯效
            0x01 常亮
            0x02 呼吸
            0x03 会走流水 -敬请期待-
         */
        MODE = 0x06,

        A = 0x07,

        // 红色
        R = 0x08,

        // 绿色
        G = 0x09,

        // 蓝色
        B = 0x0A,
    }

    /// <summary>
    /// Packed to 10 bytes: normally sits at offset 2 and breath at offset 6, each a 4-byte
    /// MT_Light.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MT_Led
    {

        public byte actived;

        public byte mode;


        public MT_Light normally;


        public MT_Light breath;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MT_Light
    {

        public byte a;

        public byte r;

        public byte g;

        public byte b;
    }

    public enum MT_MODE_CMD : int
    {
        NORMALLY = 0x01,
        BREATH = 0x02,
        GRADIENT = 0x03,
    }

    public enum MT_NormallyPageCMD : int
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F,

    }

    // MA : Main Attach

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MediaKeyStruct
    {

        // 选择多媒体的数据对象
        public byte index;

        /*
          0x01  调整音量 //新加入
          0x02  音量加
          0x03  音量减

          0x04  亮度调整 //新加入

          0x05  录音调整 //新加入
          0x06  录音加
          0x07  录音减

          0x08  多媒体
          0x09  播放 结束后切换回arm
          0x0A  暂停 结束后切换回arm
          0x0B  暂停/播放 结束后切换回arm
          0x0C  上一首 结束后切换回arm
          0x0D  下一首 结束后切换回arm
          0x0E  停止 结束后切换回arm

          0x0F  打开文件夹 结束后切换回arm
          0x10  打开资源管理器 结束后切换回arm

        */
        public byte data;
    }

    public enum MediaModePageCmd : int
    {
        OPEN = 0x10,
        SAVE = 0x11,

        CANCEL = 0x12,

        CLOSE = 0x1F,
    }

    // SubPageCMD
    public enum MixAttachPageCmd : int
    {
        OPEN = 0x10,

        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Packed to 184 bytes: mode and a spare byte (2), eq (14), normally (4), ten 8-byte records
    /// from breath to rain (80), associate (4) and ten more from cross to helix (80). The sizes are
    /// uneven, so record offsets are not a fixed stride from the mode number.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MixButtom
    {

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

    /// <summary>
    /// MB_EQ and every code from MB_ROLL onward equal their MB_MODE_CMD value plus 0x10 (ROLL 0x07
    /// → 0x17, HELIX 0x17 → 0x27). MB_BREATH through MB_GRADIENT do not; for example BREATH is 0x03
    /// but MB_BREATH is 0x12. MB_ASSOCIATE, MB_CROSS and MB_BUMP occupy 0x1D–0x1F, and the close
    /// codes sit at 0xED–0xEF.
    /// </summary>
    public enum MixButtomPageCmd : int
    {
        OPEN = 0x10,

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

        SUB_CLOSE = 0xED,// 237 子页面关闭
        SUB_CLOSE_OVER = 0xEE,//238  子页面关闭
        CLOSE = 0xEF,//239  主页面关闭
    }

    /// <summary>
    /// Packed to 106 bytes: mode, a spare byte, then thirteen 8-byte MC_Light records, one per
    /// MC_MODE_CMD member.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MixCircle
    {

        public byte mode;

        public byte nullA;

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

    /// <summary>
    /// MC_APM_STREAM is 0x11 even though APM_STREAM is 0x02, so these codes do not track mode
    /// values. MC_HORSE takes 0x1D, and the close codes sit at 0xFD–0xFF.
    /// </summary>
    public enum MixCirclePageCmd : int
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

        MC_TIMER = 0x1A,

        MC_BUMP = 0x1B,

        MC_LAZER = 0x1C,

        MC_HORSE = 0x1D,

        SUB_CLOSE = 0xFD,// 253 子页面关闭
        SUB_CLOSE_OVER = 0xFE,//254  子页面关闭
        CLOSE = 0xFF,//255  主页面关闭

    }

    /// <summary>
    /// Twelve header bytes come before the key array. The array is declared with SizeConst 6 × 17 =
    /// 102 ME_KeyStruct entries of 32 bytes, 3264 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MixEnterStruct
    {

        public UInt32 crc_value;

        public UInt16 allStep;


        /*原始单灯模式

           0x01  关闭模式
           0x02  普通模式
           0x03  呼吸模式

        */
        public byte entireMode;

        public byte entireCustomRGB;

        public byte entireR, entireG, entireB;

        byte nullA;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (6 * 17))]
        public ME_KeyStruct[,] key;
    }

    /// <summary>
    /// RESET is 0x1A here, with LOCK at 0x1B, but RESET is 0x1B in MixTopPageCmd. Compare these
    /// codes within one enum only.
    /// </summary>
    public enum MixEnterPageCmd : int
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

        SUB_CLOSE = 0x1D,// 子页面关闭
        SUB_CLOSE_OVER = 0x1E,// 子页面关闭
        CLOSE = 0x1F,// 主页面关闭
    }

    /// <summary>
    /// 102 MT_Led entries (6 × 17) of 10 bytes each, 1020 bytes laid out by value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MixTop
    {

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (6 * 17))]
        public MT_Led[,] led;
    }

    public enum MixTopPageCmd : int
    {
        OPEN = 0x10,

        NORMALLY = 0x11,

        BREATH = 0x12,

        GRADIENT = 0x13,

        IMPORT = 0x18,
        EXPORT = 0x19,
        RESET = 0x1B,

        SELECTOR_RETURN = 0x1C,

        SUB_CLOSE = 0x1D,// 子页面关闭
        SUB_CLOSE_OVER = 0x1E,// 子页面关闭
        CLOSE = 0x1F,// 主页面关闭

    }

    // MD : Main Dark  预留

    // PROG : Progarm 编程模式

    public enum ModModePageCmd : int
    {
        OPEN = 0x10,
        SAVE = 0x11,

        CANCEL = 0x12,

        CLOSE = 0x1F,
    }

    /// <summary>
    /// Packed to 12 bytes, with mouseX, mouseY and interval as UInt16. mouseX and mouseY are
    /// unsigned, so a move such as -40 is stored as its two's-complement value 0xFFD8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ModeKeyStruct
    {

        public byte type;

        public byte keyRow;

        public byte keyCol;

        /*mouse模式
        0x01   mouseButton 代表鼠标为哪个按键按下 左键为0x01 右键为0x02 中键为0x04
        0x02   mouseX      代表鼠标的X轴移动坐标 例如往右移动40像素 就写40 往左移动就写-40
        0x03   mouseY      代表鼠标的Y轴移动 Y轴的方向和键盘的方向一致 向下为+ 像上位-
        0x04   mouseWheel  代表鼠标当前滚轮移动 0xFF为向下滚动 0x01为向上滚动
       */
        public byte mouseButton;

        public UInt16 mouseX;

        public UInt16 mouseY;

        public byte mouseWheel;

        // 模式
        public byte mode;

        // 延迟
        public ushort interval;

    }

    /// <summary>
    /// KEY_PROG through COMBO_KEY_PROG get 0x11–0x17 by counting up from OPEN, so MIX_BUTTOM is
    /// 0x12 and MIX_CIRCLE is 0x16. Inserting a member among them shifts every later code. A sixth
    /// new member after COMBO_KEY_PROG would get 0x1D, the same as SUB_CLOSE, and C# accepts that
    /// duplicate silently.
    /// </summary>
    public enum NaviPageCMD : int
    {
        NULL = 0,
        OPEN = 0x10,

        // 按键映射
        KEY_PROG,
        // 辅助配置
        MIX_BUTTOM,
        MIX_ATTACH,
        MIX_TOP,
        MIX_ENTER,
        MIX_CIRCLE,

        // 组合键编程
        COMBO_KEY_PROG,

        SUB_CLOSE = 0x1D, // 子页面关闭
        SUB_CLOSE_OVER = 0x1E,// 子页面关闭
        CLOSE = 0x1F,// 主页面关闭

        SETTING = 0xAA,

        // CC : Command Control 预留

        FACTORY_RESET = 0xCC,

        IAP_MODE = 0xDD,

        LANGUAGE = 0xFD,

        ABOUT = 0xFE,
        TEST = 0xFF,
    }

    public enum PROG_CMD : int
    {
        PROG_SINGE_SET = 0x01,

        PROG_SINGE_RESET = 0x02,

        PROG_ALL_SET = 0x03,

        PROG_ALL_RESET = 0x04,

        PROG_ALL_DATA_START = 0x05,

        PROG_ALL_DATA_GET = 0x06,
    }

    /// <summary>
    /// Packed to 32 bytes: step (2), isRoll, isComboMode, rollDelay (2), two spare bytes, then six
    /// private UInt32 fields (24). rollDelay is a UInt16 here but a UInt32 in ME_CustomStruct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ProgKeyStruct
    {

        public UInt16 step;

        // 是否支持会长按 1 会 0 不会
        public byte isRoll;

        public byte isComboMode;

        /*
            下面不需要关心了 单片机自己会验证
         */
        public UInt16 rollDelay;

        public byte nullB;

        public byte nullC;

        UInt32 reserved0;
        UInt32 reserved1;
        UInt32 reserved2;
        UInt32 reserved3;
        UInt32 reserved4;
        UInt32 reserved5;
    }

    public enum ProgModePageCmd : int
    {
        OPEN = 0x10,

        SAVE = 0x11,

        RECORD = 0x12,

        COMPLETE = 0x13,

        APPLY_DELAY = 0x16,

        CANCEL_DELAY = 0x17,

        CLOSE = 0x1F,
    }

    /*
        MASTER_PROC 结构
     */
    public enum SEQ_INDEX : int
    {
        // 包体头0x11 0x35
        PACK_HEAD = 0x00,


        MASTER = 0x01,

        /// <summary>
        /// ALL_PACK_CNT and CUR_PACK_NUM each take two bytes (0x03–0x04 and 0x05–0x06).
        /// LAST_PACK_STEP takes one byte, before KEY_COL at 0x08.
        /// </summary>
        SEQ_CMD = 0x02,

        // 所有包的数量
        ALL_PACK_CNT = 0x03,

        // 当前包的数目
        CUR_PACK_NUM = 0x05,

        // 上一帧还存在多少数据
        LAST_PACK_STEP = 0x07,

        KEY_COL = 0x08,
        KEY_ROW = 0x09,

        // MASTER_PROC 编程模式

        // 全部的步数
        ALL_STEP = 0x0A,

        // 间隔时间
        STEP_INTERVAL = 0x0C,

        // 步类型 KEY MOUSE MOUSE_X MOUSE_Y MOUSE_WHEEL
        STEP_TYPE = 0x10,

        /// <summary>
        /// STEP_INTERVAL fills 0x0C–0x0F ahead of STEP_TYPE. STEP_COL and STEP_MOUSE share 0x11, so
        /// a step uses that byte either as a key column or as a mouse button.
        /// </summary>
        STEP_COL = 0x11,
        STEP_ROW = 0x12,


        // 鼠标键 左 右 中
        STEP_MOUSE = 0x11,

        // 按键状态
        STEP_STATUS = 0x13,
    }

    public enum SettingPageCmd : int
    {
        OPEN = 0x10,

        CLOSE = 0x1F,

        DC = 0x21,

        DC_PLUS = 0x22,

        PWM = 0x23
    }

    /// <summary>
    /// The USB value is 0x0F and the BLE values are 0x00 and 0x01, all in the low nibble.
    /// power_mode_t uses the high nibble (0x00, 0x10, 0xF0).
    /// </summary>
    public enum conn_mode_t : int
    {
        USB_MODE = 0x0F,

        BLE_MODE1 = 0x00,

        BLE_MODE2 = 0x01
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct indicator_led_t
    {

        public byte a;

        public byte r;

        public byte g;

        public byte b;
    }

    /// <summary>
    /// A flat array of 17 × 6 = 102 four-byte entries, 408 bytes. MixTop holds the same count in a
    /// two-dimensional array.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct indicator_t
    {

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (17 * 6))]
        public indicator_led_t[] led;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;
    }

    /// <summary>
    /// POWER_MODE_BIT is 0x10, so masking a byte with it gives nonzero for LOW_POWER_MODE and zero
    /// for HIGH_POWER_MODE. POWER_INVALID (0xF0) also has that bit set, so test for it before
    /// masking.
    /// </summary>
    public enum power_mode_t : int
    {
        // 采用半字节表述模式
        POWER_INVALID = 0xF0,

        HIGH_POWER_MODE = 0x00,

        LOW_POWER_MODE = 0x10,

        POWER_MODE_BIT = LOW_POWER_MODE,

    }

    /// <summary>
    /// 4 bytes: the mode byte and three private spare bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MB_Associate
    {

        public byte mode;//0x00   close  0x01   musix  0x02   auto

        byte nullA, nullB, nullC;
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

        SUB_CLOSE = 0x1D,// 子页面关闭
        SUB_CLOSE_OVER = 0x1E,// 子页面关闭
        CLOSE = 0x1F,// 主页面关闭
    }

    public enum MB_AssociateAddPageCmd : int
    {
        OPEN = 0x10,

        SELECT_FILE = 0x12,

        CANCEL = 0x13,

        CLOSE = 0x1F,
    }
}
