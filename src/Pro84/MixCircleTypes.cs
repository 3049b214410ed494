/*
 * MixCircle enums and structs. MC_MODE_CMD numbers nine modes from 1, MixCirclePageCmd gives each
 * mode a page code between OPEN and the close codes, and MC_INDEX numbers positions. MixCircle
 * holds one settings field per mode beside the current mode byte.
 */
namespace RenraDex.Keyboard.Pro84
{
    public enum MC_MODE_CMD
    {
        APM_GRADIENT = 0x01,
        APM_STREAM,
        BREATH,
        GRADIENT,
        STREAM,
        STAR,
        NORMALLY,
        BLINK,
        APM_REPTILE,
    }

    /// <summary>
    /// Each field sits one position later than in MA_INDEX and MB_INDEX: MODE is 3, not 2, and
    /// position 2 has no name. IS_CUSTOM_RGB, R, G and B at 8 to 11 follow the field order of
    /// MC_Normally.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        MODE = 3,
        SPEED1,
        SPEED2 = 6,
        IS_CUSTOM_RGB = 8,
        R,
        G,
        B,
    }

    /// <summary>
    /// Here a page code is not the mode plus 0x10: MC_APM_GRADIENT is 0x13, while
    /// MC_MODE_CMD.APM_GRADIENT is 1.
    /// </summary>
    public enum MixCirclePageCmd
    {
        OPEN = 0x10,

        MC_APM_STREAM = 0x11,
        MC_STREAM,
        MC_APM_GRADIENT,
        MC_BREATH,
        MC_GRADIENT,
        MC_STAR,
        MC_NORMALLY,
        MC_BLINK,
        MC_APM_REPTILE,


        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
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

    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }

    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }

    public struct MC_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    /// <summary>
    /// MC_Breath is the four bytes of MC_Normally plus a ushort speed1. MixCircle also uses it for
    /// blink and apm_reptile.
    /// </summary>
    public struct MC_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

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

}
