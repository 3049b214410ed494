namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 2.4G配置指令枚举类型
	/// </summary>
	public enum G24_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		/// <summary>
		/// The channel goes in byte 2.
		/// </summary>
		CHANNEL = 2
	}
}
