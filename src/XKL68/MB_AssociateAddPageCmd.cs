namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 联动页面添加指令枚举类型
	/// </summary>
	public enum MB_AssociateAddPageCmd
	{
		/// <summary>
		/// Value 17 is not used.
		/// </summary>
		OPEN = 16,
		SELECT_FILE = 18,
		CANCEL = 19,
		CLOSE = 31
	}
}
