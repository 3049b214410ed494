/*
 * Page codes and MC breath settings: six bytes, with the 16-bit speed at offset 4, after RGB.
 */
using System;

namespace RenraDex.Keyboard.BraveRel
{
    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }

    public struct MC_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public UInt16 speed1;
    }
}
