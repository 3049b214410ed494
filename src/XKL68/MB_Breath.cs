/*
 * Byte-packed 8 bytes; nullA at offset 1 puts isCustomRGB at offset 2, and the single speed1 sits
 * at offset 6.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct MB_Breath
	{
		public byte dir;
		public byte nullA;
		public byte isCustomRGB;
		public byte r;
		public byte g;
		public byte b;
		public ushort speed1;
	};
}
