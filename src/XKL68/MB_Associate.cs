/*
 * Byte-packed 4 bytes: mode followed by three private pad bytes.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct MB_Associate
	{
		public byte mode;
		byte nullA;
		byte nullB;
		byte nullC;
	}
}
