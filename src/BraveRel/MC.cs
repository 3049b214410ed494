/*
 * MC modes, packet offsets and the speed pair. MC_INDEX sits one byte later than MB_INDEX, with
 * MODE at 3 and byte 2 left unnamed.
 */
using System;

namespace RenraDex.Keyboard.BraveRel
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

        /// <summary>
        /// Implicitly 8, after NORMALLY at 7.
        /// </summary>
        BLINK
    }

    public enum MC_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 3,
        SPEED1 = 4,
        SPEED2 = 6,

        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11
    }

    public struct MC_Light
    {
        public UInt16 speed1;
        public UInt16 speed2;
    }
}
