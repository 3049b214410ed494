namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 矩阵底部灯光 EQ 页面指令枚举类型
	/// </summary>
	public enum MB_EqPageCmd
	{
		/// <summary>
		/// The sub-commands 1 to 3 are lower than OPEN.
		/// </summary>
		OPEN = 16,
		SET_RECORD_DEVICE = 1,  //!< 设置录音设备
		STYLE_DYANMIC = 2,    //!< 风格动态
		STYLE_SLOW = 3,       //!< 风格缓慢

		EQ_EXT_RESET = 30,

		CLOSE = 31,

		TEST_ADD = 224,
	}
}
