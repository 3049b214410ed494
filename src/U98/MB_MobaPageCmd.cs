namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 矩阵底部灯光 Moba 页面指令枚举类型
	/// </summary>
	public enum MB_MobaPageCmd
	{
		/// <summary>
		/// OPEN 16 and CLOSE 31 follow the shared page-command pattern.
		/// </summary>
		OPEN = 16,
		CLOSE = 31
	}
}
