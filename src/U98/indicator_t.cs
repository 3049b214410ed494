/*
 * indicator_led_t is a packed 4-byte color. indicator_t embeds exactly two of them inline through
 * ByValArray, so it occupies 8 bytes when marshalled.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct indicator_led_t
	{
		public byte a;
		public byte r;
		public byte g;
		public byte b;
	}

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct indicator_t
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public indicator_led_t[] led;
    };
}
