namespace RenraDex.Keyboard.U98
{
	public enum MixCirclePageCmd
	{
		/// <summary>
		/// Sub-page codes run from 17 to 29, so the close codes had to move up to 253-255.
		/// </summary>
		OPEN = 16,           //!< 开启
		MC_APM_STREAM = 17,  //!< MC 单键触发流光
		MC_STREAM = 18,      //!< MC 单键按下流光
		MC_APM_GRADIENT = 19, //!< MC 单键触发渐变
		MC_BREATH = 20,       //!< MC 呼吸
		MC_GRADIENT = 21,     //!< MC 渐变
		MC_STAR = 22,         //!< MC 星光
		MC_NORMALLY = 23,     //!< MC 常亮
		MC_BLINK = 24,      //!< MC 闪烁
		MC_APM_REPTILE = 25, //!< MC 单键爬虫
		MC_TIMER = 26,  //!< MC 定时按 Time 循环发光
		MC_BUMP = 27,       //!< MC 点击
		MC_LAZER = 28,       //!< MC 激光
		MC_HORSE = 29,       //!< MC 跑马灯

		/// <summary>
		/// These close codes differ from the 29/30/31 used by sibling pages.
		/// </summary>
		SUB_CLOSE = 253,     //!< 子页关闭指令
		SUB_CLOSE_OVER = 254, //!< 子页关闭指令
		CLOSE = 255           //!< 关闭
	};
}
