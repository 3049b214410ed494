/*
 * Byte-packed key entry: mode and locked, then the media, mod and prog blocks in declaration
 * order.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct KeyStruct
	{
		public byte mode;
		public byte locked;//!< 按键锁定标记
		public MediaKeyStruct media;
		public ModeKeyStruct mod;
		public ProgKeyStruct prog;
	};
}
