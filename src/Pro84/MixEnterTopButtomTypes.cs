/*
 * Enums and structs for the ME_, MT_ and MB_ groups. Each group has a *_INDEX enum that numbers
 * positions from PACK_HEAD 0 and MASTER 1, a *_MODE_CMD enum that numbers modes from 1, page enums
 * that open at 0x10 and close at 0x1F, and settings structs.
 */
using System.IO.Ports;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// IS_CUSTOM_RGB takes 9, following MODE 8, and LED_R to LED_B are 10 to 12. KEY_COL (5) comes
    /// before KEY_ROW (6), and position 4 has no name.
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        ME_CMD,
        ME_ALL_STEP = 3,
        KEY_COL = 5,
        KEY_ROW,
        IS_LOCK,
        MODE,
        IS_CUSTOM_RGB,
        LED_R = 0xa,
        LED_G = 0xb,
        LED_B = 0xc,
        IS_ROLL = 0xd,
        ROLL_DELAY = 0xe,

        STEP = 18,
    }

    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 0xc,
    }

    /// <summary>
    /// locked and mode follow IS_LOCK and MODE in order, but nullA and nullB come before
    /// isCustomRGB here, while ME_INDEX puts IS_CUSTOM_RGB straight after MODE.
    /// </summary>
    public struct ME_KeyStruct
    {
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

    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE = 0X11,
        CANCEL = 0X12,

        CLOSE = 0x1F,
    }

    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE = 0X11,
        CANCEL = 0X12,

        CLOSE = 0x1F,
    }

    /// <summary>
    /// Same codes as ProgModePageCmd, plus MOUSE_HOOK_PAUSE 0x14 and MOUSE_HOOK_RESUME 0x15 in the
    /// gap it leaves.
    /// </summary>
    public enum ME_CustomPageCMD
    {
        OPEN = 0x10,
        SAVE = 0X11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        MOUSE_HOOK_PAUSE = 0x14,
        MOUSE_HOOK_RESUME = 0x15,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,

        CLOSE = 0x1F,
    }

    public enum ME_MODE_CMD
    {
        SINGLE = 0x01,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM,
    }

    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY = 0x11,
        BREATH = 0x12,
        GRADIENT = 0x13,

        RESET = 0X1B,
        SELECTOR_RETURN = 0X1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE = 0X11,
        CANCEL = 0X12,

        CLOSE = 0x1F,
    }

    public enum MT_MODE_CMD
    {
        NORMALLY = 0x01,
        BREATH,
        GRADIENT,
    }

    /// <summary>
    /// COL comes before ROW. ACTIVE, MODE, R, G and B (5 to 9) follow the order of actived, mode
    /// and normally's r, g, b in MT_Led.
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        COL,
        ROW,
        REGION,
        ACTIVE,
        MODE,
        R,
        G,
        B,
    }

    /// <summary>
    /// Each mode page is its ME_MODE_CMD value plus 0x10, with CUSTOM 5 paired with PROG 0x15. The
    /// same holds for MixTopPageCmd and MT_MODE_CMD.
    /// </summary>
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE = 0x11,
        AREA = 0x12,
        LAZER = 0x13,
        RIPPLE = 0x14,
        PROG = 0x15,

        RESET = 0x1A,
        LOCK = 0x1B,
        SELECTOR_RETURN = 0X1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0X12,

        CLOSE = 0x1F,
    }

    public enum MediaModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0X12,

        CLOSE = 0x1F,
    }

    public struct MT_Light
    {
        public byte r;
        public byte g;
        public byte b;
    }

    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }

    public struct MixTop
    {
        /// <summary>
        /// led is an array, so copies of MixTop share one grid, and default(MixTop) leaves it null.
        /// </summary>
        public MT_Led[,] led;
    }

    /// <summary>
    /// EQ_MODE to EQ_SPEC_GAIN reuse values 7 to 10, the values of IS_CUSTOM_RGB to B. Each of
    /// those values has two names, and ToString cannot tell them apart.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        MODE,
        SPEED1,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R,
        G,
        B,

        EQ_MODE = 7,
        EQ_BUTTOM_MODE,
        EQ_MAIN_GAIN,
        EQ_SPEC_GAIN,
    }

    public enum MB_MODE_CMD
    {
        EQ = 0x01,
        NORMALLY,
        BREATH,
        GRADIENT,
        STREAM,
        STAR,
        ROLL,
        RIPPLE,
        WIND,
    }

    /// <summary>
    /// The order differs from MB_MODE_CMD: MB_NORMALLY is 0x15 while the NORMALLY mode is 2. Only
    /// EQ, ROLL, RIPPLE and WIND equal their mode plus 0x10.
    /// </summary>
    public enum MixButtomPageCmd
    {
        OPEN = 0x10,

        MB_EQ = 0x11,
        MB_BREATH,
        MB_STREAM,
        MB_STAR,
        MB_NORMALLY,
        MB_GRADIENT,
        MB_ROLL,
        MB_RIPPLE,
        MB_WIND,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// SET_RECORD_DEVICE 0x01 and TEST_ADD 0xE0 fall outside the 0x10 to 0x1F band. EQ_EXT_RESET
    /// takes 0x1E, the value other page enums use for SUB_CLOSE_OVER.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x01,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,
        TEST_ADD = 0xE0,
    }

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

    /// <summary>
    /// The gains are sbyte, ranging from -128 to 127, while the other fields are unsigned. The six
    /// gain fields are fixed, beside a one-byte spec_count.
    /// </summary>
    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;
        public ushort stream_speed;
        public ushort spec_speed;
        public byte spec_count;
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }

    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    public struct MB_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    public struct MB_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    /// <summary>
    /// One settings field per MB_MODE_CMD mode, nine in all, beside the mode byte.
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
}
