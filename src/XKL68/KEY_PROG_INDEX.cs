namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 键程式索引枚举类型
	/// </summary>
	public enum KEY_PROG_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		/// <summary>
		/// KEY_ALL_STEP is 16-bit (bytes 4-5).
		/// </summary>
		KEY_CMD_TYPE = 2,
		KEY_MEM = 3,
		KEY_ALL_STEP = 4,

		KEY_ROW = 6,                    //! 触发器键行位置
		KEY_COL = 7,                    //! 触发器键列位置
		KEY_MODE = 8,                   //! 模式

		/**** 开始 Byte ①：驱动发送模式（发送的模式默认的是模式6） Byte ③：宏键值模式 Byte ④：宏系统键值模式 Byte ⑤：发送多媒体的按键值 B ⑥：表示按键有没有放开，在在 layer  最后增加了 ⑦ 和 ⑧ 传 */
		KEY_TYPE = 9,                   //! 类型
		DES_ROW = 10,                   //! 目标键行位置
		DES_COL = 11,                   //! 目标键列位置
		DES_MOUSE_BUTTON = 10,     //! 目标按键（鼠标）
		/// <summary>
		/// Mouse X uses bytes 11-12, Y uses 13-14, and the wheel is at 15.
		/// </summary>
		DES_MOUSE_X = 11,  //! 目标X位置（鼠标）
		DES_MOUSE_Y = 13,          //! 目标Y位置（鼠标）
		DES_MOUSE_WHEEL = 15,//! 滚轮（鼠标）
		MODE = 16,                      //! 模式
		KEY_HOT_INTERVAL = 17,          //! 按键热键间隔

		/**************** 程序 ****************/

		KEY_STEP = 9,//! 动作个数

		KEY_IS_ROLL = 11,       //! 是否循环
		KEY_IS_COMBO_MODE = 12, //!是否为组合键模式
		KEY_ROLL_DELAY = 13,	//! 循环等待时间

		/**************** END ***************/

		/**************** 多媒体 ****************/
		MEIDA_BYTE = 9,   //! 字节位
		MEIDA_DATA = 10,  //! 数据
		MEIDA_UP_CLEAR = 11, //! 按键放开时发送清除指令
		MEIDA_NULL = 12
		/**************** END ***************/
	};
}
