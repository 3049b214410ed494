namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 自定义模式 - 系统键值功能按键结构体
	/// </summary>
	public struct MediaKeyStruct
	{
		/// <summary>
		/// Two bytes: the target byte position followed by the value written there.
		/// </summary>
		public byte index; //!< 字节索引
		public byte data;  //!< 数据
	}
}
