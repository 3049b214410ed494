/*
 * Byte-packed header of crc_value, allStep, a pad byte and key_cnt, 8 bytes in all, followed by
 * the key array.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct CBKProgStruct
	{
		public uint crc_value;
		public ushort allStep;
		public byte nullA;
		public byte key_cnt;
		public CBKStruct[] key;
	};
}
