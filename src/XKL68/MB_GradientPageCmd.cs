namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 矩阵底部灯光渐变页面指令枚举类型
	/// </summary>
	public enum MB_GradientPageCmd
	{
		/// <summary>
		/// OPEN 16 and CLOSE 31 follow the shared page-command pattern.
		/// </summary>
		OPEN = 16,
		CLOSE = 31
	}
}
