using System;

namespace RenraDex.Keyboard.BraveRel
{
    /// <summary>
    /// ME_BREATH is set explicitly to 18; CLOSE follows SUB_CLOSE_OVER as 0x1F.
    /// </summary>
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        ME_BREATH = 18,
        ME_STREAM,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE
    }

    /// <summary>
    /// Two 16-bit speed values.
    /// </summary>
    public struct ME_Light
    {
        public UInt16 speed1;
        public UInt16 speed2;
    }

    /// <summary>
    /// Colour and one speed.
    /// </summary>
    public struct ME_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public UInt16 speed1;
    }

    /// <summary>
    /// ME_INIT reply: mode, a pad byte, then the breath and stream settings.
    /// </summary>
    public struct MixEnter
    {
        public byte mode;
        public byte nullA;
        public ME_Breath breath;
        public ME_Light stream;
    }
}
