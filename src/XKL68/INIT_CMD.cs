namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 初始化指令枚举类型
	/// </summary>
	public enum INIT_CMD
	{
		/// <summary>
		/// The CRC codes 193 to 197 match MASTER_CMD's CRC values, so changes must be made in both
		/// places.
		/// </summary>
		KEY_M1_CRC_INIT = 193,
		KEY_M2_CRC_INIT = 194,
		CBK_M1_CRC_INIT = 195,
		ME_CRC_INIT = 197,

		INIT_START = 0,

		INFO_INIT = 240,//!<  信息确认指令

		/// <summary>
		/// The layer-one init codes also cover the macro and microphone data.
		/// </summary>
		G24_INIT = 15,                          //!< 配置 2.4G 通道
		DEV_INIT = 1,                           //!< 循环发设备信息
		LAYER_KEY_INIT = 12,                    //!< 层按键信息配置

		KEY_M1_INIT = 2,                        //!< 键盘层1 或者 宏键或者麦克风初始化指令
		KEY_M1_SEQ_INIT = 3,                    //!< 键盘层1 或者 宏键或者麦克风初始化序列指令

		KEY_M2_INIT = 4,                        //!< （游戏）键盘层2初始化指令
		KEY_M2_SEQ_INIT = 5,                    //!< （游戏）键盘层2初始化序列指令

		CBK_M1_INIT = 13,                       //!< 组合键初始化指令
		CBK_M1_SEQ_INIT = 14,                   //!< 组合键序列初始化指令

		MB_INIT = 6,                            //!< 矩阵底部灯光初始化指令
		MT_INIT = 7,                            //!< 矩阵顶部灯光初始化指令


		ME_INIT = 8,                            //!< 键盘区末端阵列灯光初始化指令
		ME_SEQ_INIT = 10,                       //!< 键盘区末端阵列灯光序列初始化指令

		MC_INIT = 9,                            //!< 矩阵圆灯光初始化指令
		MA_INIT = 11,                           //!< 混合附加灯效设置指令

		/// <summary>
		/// INIT_END 254 has the same value as MASTER_CMD.SAVE_END.
		/// </summary>
		INIT_END = 254,                         //!< 初始化结束指令

		DRIVER_SLAVE_TEST = 238,			//!< 驱动链路测试
	};
}
