/*
 * Byte-packed 4-byte layout: the isCustomRGB flag byte followed by the r, g and b bytes.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    };
}
