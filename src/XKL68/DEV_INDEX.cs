namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 设备索引枚举类型
	/// </summary>
	public enum DEV_INDEX
	{

		PACK_HEAD = 0,//命令标记
		MASTER = 1,//指令

		/// <summary>
		/// The speeds are 16-bit: ARGB uses bytes 10-11 and spread uses bytes 12-13.
		/// </summary>
		DEV_MODE = 2,                       //!< 设备灯光模式
		KEY_MEM_NUM = 3,                    //!< 按键灯光编程模式（按键灯光模式）
		BRIGHT = 4,                         //!< 整体亮度
		LIGHT_MODE = 5,                     //!< 灯模式
		MC_BRIGHT = 6,                      //!< 灯圈亮度
		MC_IS_SYNC = 7,                     //!< 按键灯光编程（按键灯光模式）被选中时灯圈和键帽灯光共享

		MULTIPLEX_CONFIG = 8,                   //!< 功能复用开关
		KEY_DELAY = 9,                          //!< 按键延时时间

		ME_ARGB_SPEED = 10,                  //!< ARGB 速度
		ME_SPREAD_SPEED = 12,                //!< 炫彩速度

		MT_BREATH_SPEED = 14,                //!< 呼吸速度
		MT_GRADIENT_SPEED = 15,              //!< 渐变速度

		MULTIPLEX_CONFIG2 = 16,              //!< 高级2 功能复用开关
		MULTIPLEX_CONFIG3 = 17,              //!< 高级3 功能复用开关

		FN_MB_MODE = 18,                     //!< FN + Q -Z 模式
		FN_MC_MODE = 19,                     //!< FN + 1-5 模式
	}
}
