/*
 * EQ settings, 14 bytes packed: two modes, two 16-bit speeds, a pad byte and the signed gains.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.YU65
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;

        public ushort stream_speed;
        public ushort spec_speed;

        public byte nullA;
        public sbyte main_gain;

        /// <summary>
        /// The six spec gains are signed bytes, each ranging from -128 to 127.
        /// </summary>
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }

}
