namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 组合键索引枚举类型
	/// </summary>
	public enum CBK_CFG_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		CMD = 2,
		/// <summary>
		/// ALL_STEP uses bytes 3-4. Bytes 9 onward are read according to the key mode, so fields
		/// from the mod, prog and media layouts share offsets.
		/// </summary>
		ALL_STEP = 3,
		CNT = 5,
		NUM = 6,
		ACTIVED = 7,
		TRIG = 8,

		MODE = TRIG,                       //! 模式
		MOD_TYPE = 9,                      //! 类型
		MOD_DES_ROW = 10,                  //! 目标行（键盘）
		MOD_DES_COL = 11,                  //! 目标列（键盘）
		MOD_DES_MOUSE_BUTTON = 10,         //! 目标按键（鼠标）
		/// <summary>
		/// X and Y are 16-bit: X uses bytes 11-12 and Y uses bytes 13-14.
		/// </summary>
		MOD_DES_MOUSE_X = 11,     //! 目标X位置（鼠标）
		MOD_DES_MOUSE_Y = 13,             //! 目标Y位置（鼠标）
		MOD_DES_MOUSE_WHEEL = 15,   //! 滚轮（鼠标）
		MOD_MODE = 16,              //! 模式
		MOD_HOT_INTERVAL = 17,    //! 按键热键间隔

		/** 编程 */
		PROG_STEP = 9,	//! 动作个数

		PROG_IS_ROLL = 11,		//! 是否循环
		KEY_IS_COMBO_MODE = 12, //!是否为组合键模式
		PROG_ROLL_DELAY = 13,	//! 循环等待时间

		/** 多媒体 */
		MEIDA_BYTE = 9,   //! 字节位
		MEIDA_DATA = 10,  //! 数据
		MEIDA_UP_CLEAR = 11, //! 按键放开时发送清除指令
	}
}
