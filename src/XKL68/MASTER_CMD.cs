namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 指令枚举类型
	/// </summary>
	public enum MASTER_CMD
	{
		/// <summary>
		/// The CRC command values are the same as INIT_CMD's CRC init codes.
		/// </summary>
		KEY_M1_CRC = 193,                   //!< 计算校验值 - M1层
		KEY_M2_CRC = 194,                   //!< 计算校验值 - M2层
		CBK_CRC = 195,
		ME_CRC = 197, //记算校验值 - 外灯效

		/// <summary>
		/// Driver init data is lost when power is removed.
		/// </summary>
		DRIVER_INIT = 0,                    //!< 第一次初始化，掉电丢失数据
		SLAVE_INIT = 1,                     //!< 主机初始化从机的数据

		DEV = 2,
		KEY_LAYER = 12,                     //!< 按键层策略配置

		KEY = 3,                            //!< 键值配置
		KEY_SEQ = 4,                        //!< 键值序列配置

		CBK = 13,                           //!< 组合键值
		CBK_SEQ = 14,                       //!< 组合键值分解指令

		MB = 5,                             //!< 矩阵底部灯光配置
		MB_EQ = 6,				            //!< 矩阵底部灯光 EQ 配置
		MA = 7,                             //!< 混合模式附加灯效

		MT = 8,                             //!< 矩阵顶部灯光配置

		ME = 9,                             //!< 键盘区末端阵列灯光配置
		ME_SEQ = 10,                        //!< 键盘区末端阵列灯光序列配置

		MC = 11,                            //!< 矩阵圆灯光

		G24_SET = 15,                       //!< 设置 2.4G 通道

		ASSOCIATE_CMD = 171,                //!< 设置联动指令

		/// <summary>
		/// The battery level comes back at BAT_CMD_INDEX.BAT_LEVEL.
		/// </summary>
		BAT = 177,                          //!< 读取电量指令

		HOOK_OP = 225, //!< 打开 HOOK 指令
		HOOK_ED = 226, //!< 关闭 HOOK 指令

		/// <summary>
		/// The open/closed commands come in pairs: 225/226, 241/242 and 243/244.
		/// </summary>
		DRIVER_OP = 241,	//!< 发送此指令后，触发驱动发送数据给固件
		DRIVER_ED = 242, //!< 驱动发送已经发送指令，驱动发送已经发送

		FN_OP = 243,		//!< 按下开启 FN 功能指令
		FN_ED = 244,		//!< 松开关闭 FN 功能指令

		PLAY_NEXT = 245, //!< 下一首
		PLAY_PREVIOUS = 246, //!< 上一首
		PLAY_PAUSE = 247, //!< 暂停/播放

		SAVE_END = 254,                     //!< 保存结束指令

		FACTORY_RESET = 204,  //!< 恢复出厂
		IAP_MODE = 221,       //!< 进入升级
		LAG_TEST = 222,       //!< 延时测试
	};
}
