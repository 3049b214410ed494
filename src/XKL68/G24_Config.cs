/*
 * Byte-packed 8 bytes: three pad bytes, channel at offset 3, and addr at offsets 4 to 7.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct G24_Config
	{
		public byte nullA;
		public byte nullB;
		public byte nullC;
		public byte channel;
		public uint addr;
	};
}
