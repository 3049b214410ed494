/*
 * Page codes and MB breath settings. The 16-bit speed comes after RGB here, while MB_INDEX puts
 * the speeds first, at byte 3.
 */
using System;

namespace RenraDex.Keyboard.BraveRel
{
    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }

    public struct MB_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public UInt16 speed1;
    }
}
