namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 按键策略页面指令枚举类型
	/// </summary>
	public enum KeyLayerPageCmd
	{
		/// <summary>
		/// OPEN 16 and CLOSE 31 follow the shared page-command pattern.
		/// </summary>
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31
	}
}
