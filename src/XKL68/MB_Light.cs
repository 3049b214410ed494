/*
 * The same 8-byte packed layout as the U98 MB_Light: four bytes, then two ushort speeds.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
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
