/*
 * An 8-byte packed header, crcValue then a 32-bit allStep, comes before the two-dimensional key
 * array.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct FullKeyProgStruct
	{
		public uint crcValue;
		public uint allStep;
		public KeyStruct[,] key;
	};
}
