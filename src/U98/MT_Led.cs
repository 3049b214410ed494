/*
 * Byte-packed 10-byte layout: actived and mode, then one 4-byte MT_Light block for normally and
 * one for breath.
 */
using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1), Serializable]
    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    };
}
