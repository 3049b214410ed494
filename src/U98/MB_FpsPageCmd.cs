namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 矩阵底部灯光 Fps 页面指令枚举类型
	/// </summary>
	public enum MB_FpsPageCmd
	{
		/// <summary>
		/// Page open and close use 16 and 31, like the other page enums.
		/// </summary>
		OPEN = 16,
		CLOSE = 31
	}
}
