namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 矩阵底部灯光常亮页面指令枚举类型
	/// </summary>
	public enum MB_NormallyPageCmd
	{
		/// <summary>
		/// OPEN 16 and CLOSE 31 follow the shared page-command pattern.
		/// </summary>
		OPEN = 16,
		CLOSE = 31
	}
}
