namespace RenraDex.Keyboard.U98
{
	public enum ME_INDEX
	{
		PACK_HEAD = 0,//!< 协议
		MASTER = 1,         //!< 主指令
		ME_CMD = 2,        //!< 区域指令
		/// <summary>
		/// ME_ALL_STEP is 16-bit and uses bytes 3-4, so the key column starts at byte 5.
		/// </summary>
		ME_ALL_STEP = 3,    //!< 所有灯光共享的动作周期
		KEY_COL = 5,        //!< 编辑位置的键列
		KEY_ROW = 6,        //!< 编辑位置的键行
		IS_LOCK = 7,        //!< 编辑位置的按键是否锁定

		MODE = 8,           //!< 编辑位置键帽的模式
		IS_CUSTOM_RGB = 9,  //!< 编辑位置键帽是否自定义 RGB 颜色
		LED_R = 10,         //!< 编辑位置键帽 R 颜色
		LED_G = 11,         //!< 编辑位置键帽 G 颜色
		LED_B = 12,         //!< 编辑位置键帽 B 颜色

		IS_ROLL = 13,     //!< 自定义录制模式是否循环
		/// <summary>
		/// The loop delay starts at byte 14; STEP begins at 18.
		/// </summary>
		ROLL_DELAY = 14, //!< 自定义录制模式循环等待时间

		STEP = 18,			//!< 单键动作个数
	};
}
