/*
 * Byte-packed 14 bytes: mode and buttomMode, two ushort speeds at offsets 2 and 4, and a pad byte.
 * Seven signed gain bytes follow, each ranging from −128 to 127.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct MB_Eq
	{
		public byte mode;
		public byte buttomMode;
		public ushort stream_speed;
		public ushort spec_speed;
		public byte nullA;
		public sbyte main_gain;
		public sbyte spec_gain1;
		public sbyte spec_gain2;
		public sbyte spec_gain3;
		public sbyte spec_gain4;
		public sbyte spec_gain5;
		public sbyte spec_gain6;
	};
}
