/*
 * Byte-packed 4-byte record: an active flag, a row, a column and the is_up_trig flag.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct layer_key_t
	{
		public byte is_actived;
		public byte row;
		public byte col;
		public byte is_up_trig;
	};
}
