/*
 * Per-key programming data: a CRC value and a step count over a two-dimensional KeyStruct array.
 * Each entry holds a mode byte, a lock byte and mode, program and media settings.
 */
using System.Xml.Serialization;
using System.Security;

namespace RenraDex.Keyboard.GAS68
{
	public struct FullKeyProgStruct
	{
		public uint crcValue;
		public uint allStep;
		public KeyStruct[,] key;
	}

	public struct KeyStruct
	{
		public byte mode;
		public byte locked;
		public ModeKeyStruct mod;
		public ProgKeyStruct prog;
		public MediaKeyStruct media;
	}

	public struct MediaKeyStruct
	{
		public byte index;
		public byte data;
		public byte is_up_clear;
		private byte reserved;
	}
}
