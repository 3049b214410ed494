/*
 * Byte-packed entry: is_actived, mode and the 2-byte media block come first, then five 32-bit
 * trigger row fields at offsets 4 to 23, then mod and prog. Fields are laid out in declaration
 * order.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct CBKStruct
	{
		public byte is_actived;
		public byte mode;
		public MediaKeyStruct media;
		/** 触发行内容 */
		public uint trig_key_row0;
		public uint trig_key_row1;
        public uint trig_key_row2;
        public uint trig_key_row3;
        public uint trig_key_row4;

        public ModeKeyStruct mod;  //!< 模式或者自定义模式
		public ProgKeyStruct prog; //!< 可编程
	};
}
