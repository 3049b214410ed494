/*
 * Declares plain value structs for lighting and key settings, with no methods, so callers fill
 * fields directly. MixTop holds a grid of MT_Led entries, each an activation byte, a mode byte and
 * two three-byte MT_Light colors. MixCircle and MixButtom each pair a mode byte with one nested
 * settings struct per effect. ModeKeyStruct groups key, mouse and timing values, with 16-bit mouse
 * coordinates and interval.
 */
using System;

namespace RenraDex.Keyboard.SK68
{
    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }

    public struct MT_Light
    {
        public byte r;
        public byte g;
        public byte b;
    }

    public struct MixTop
    {
        /// <summary>
        /// A two-dimensional array is null in a default MixTop and has to be allocated before any
        /// element is read or written.
        /// </summary>
        public MT_Led[,] led;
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

    //底部模式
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

    public struct ModeKeyStruct
    {
        public byte type;
        public byte keyRow;
        public byte keyCol;
        public byte mouseButton;
        public UInt16 mouseX;
        public UInt16 mouseY;
        public byte mouseWheel;
        public byte mode;
        public UInt16 interval;
    }

}
