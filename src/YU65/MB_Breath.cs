/*
 * Effect settings with colour, 8 bytes packed: direction, pad, custom colour flag, RGB and one
 * speed.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.YU65
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MB_Breath
    {
        public byte dir;
        public byte nullA;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

}
