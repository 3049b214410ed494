/*
 * Byte-packed 8-byte layout like MB_Light, except that isCustomRGB takes offset 0 where MB_Light
 * has dir.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct MC_Light
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
        public ushort speed2;
    };
}
