/*
 * Shared MB settings: three MB_Normally indicator colours, and a pair of 16-bit speeds that
 * matches MB_INDEX bytes 3–6.
 */
using System;

namespace RenraDex.Keyboard.BraveRel
{
    public struct MB_INDICATOR
    {
        public MB_Normally num;
        public MB_Normally caps;
        public MB_Normally slk;
    }

    public struct MB_Light
    {
        public UInt16 speed1;
        public UInt16 speed2;
    }
}
