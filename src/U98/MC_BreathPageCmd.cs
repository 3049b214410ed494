namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 矩阵圆灯光呼吸页面指令枚举类型
	/// </summary>
	public enum MC_BreathPageCmd
	{
		/// <summary>
		/// OPEN 16 and CLOSE 31 follow the shared page-command pattern.
		/// </summary>
		OPEN = 16,
		CLOSE = 31
	}
}
