namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 矩阵底部灯光 EQ 页面指令枚举类型
	/// </summary>
	public enum MB_EqPageCmd
	{
		/// <summary>
		/// OPEN (16) is listed first, but sub-commands 1 to 3 have lower values.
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
