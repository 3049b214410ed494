/*
 * Effect settings without a colour flag, 8 bytes packed: direction, RGB and two speeds.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.YU65
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MB_Light
    {
        public byte dir;

        public byte r;
        public byte g;
        public byte b;

        public ushort speed1;
        public ushort speed2;
    }

}
