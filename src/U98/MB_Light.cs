/*
 * Byte-packed 8-byte layout: four single bytes, then speed1 at offset 4 and speed2 at offset 6.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct MB_Light
    {
        public byte dir;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
        public ushort speed2;
    };
}
