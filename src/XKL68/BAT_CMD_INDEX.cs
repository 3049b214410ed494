namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 电池指令枚举类型
	/// </summary>
	public enum BAT_CMD_INDEX
	{
		/// <summary>
		/// The level is read from byte 2 of the reply.
		/// </summary>
		BAT_LEVEL = 2
	}
}
