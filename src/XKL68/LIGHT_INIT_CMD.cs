namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 灯光初始化指令枚举类型
	/// </summary>
	public enum LIGHT_INIT_CMD
	{
		/// <summary>
		/// Value 3 covers both ME and MC.
		/// </summary>
		MB_INIT_CMD = 0,
		MT_INIT_CMD = 1,
		ME_INIT_CMD = 2,
		MEC_SEQ_INIT_CMD = 3, // ME & MC
		EQ_INIT_CMD = 4
	}
}
