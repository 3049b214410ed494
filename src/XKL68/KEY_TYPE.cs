namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 按键类型枚举类型
	/// </summary>
	public enum KEY_TYPE
	{
		/// <summary>
		/// KEY and MOUSE choose between the row/column fields and the mouse fields.
		/// </summary>
		KEY = 0,
		MOUSE = 1,
	};
}
