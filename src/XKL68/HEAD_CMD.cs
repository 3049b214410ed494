namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 头部指令枚举类型
	/// </summary>
	public enum HEAD_CMD
	{
		/// <summary>
		/// Each value is a single distinct bit: 2, 4, 8 and 16.
		/// </summary>
		FAST_CONN = 2,
		HAND = 4,
		MASTER_PROC = 8,
		FAST_INFO = 16
	}
}
