namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 键值模式枚举类型
	/// </summary>
	public enum KEY_MODE
	{
		/// <summary>
		/// Selects which union branch of the key record applies.
		/// </summary>
		MOD = 0,//宏
		PROG = 1,//程序
		MEDIA = 2//系统键值
	};
}
