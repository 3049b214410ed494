namespace RenraDex.Keyboard.Pro64
{
	/// <summary>
	/// 自定义模式 - 系统键值功能按键结构体
	/// </summary>
	public struct MediaKeyStruct
	{
		/// <summary>
		/// Four bytes: the target byte position, the value written there, whether it clears on key up, a spare byte.
		/// </summary>
		public byte index; //!< 字节索引
		public byte data;  //!< 数据
		public byte is_up_clear;
		public byte nullA;
	}
}
