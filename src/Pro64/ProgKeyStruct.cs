using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.Pro64
{
	/// <summary>
	/// 自定义模式 - 键盘键值功能按键结构体
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct ProgKeyStruct
	{
		/// <summary>
		/// Packed to 32 bytes; the private fields still count toward the size.
		/// </summary>
		public ushort step;          //!< 动作个数
		public byte isRoll;            //!< 是否循环
		public byte isComboMode;       //!< 是否为组合模式
		public ushort rollDelay;         //!< 循环等待时间
		public byte nullB;
		public byte nullC;
		/// <summary>
		/// 24 bytes of private data that cannot be set directly but still occupy the record.
		/// </summary>
		private uint rfst_r;
		private uint rfst_g;
		private uint rfst_b;
		private uint rfst_a;
		private uint nullD;
		private uint nullE;
	}
}
