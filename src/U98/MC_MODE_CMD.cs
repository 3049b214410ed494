namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 矩阵圆灯光模式枚举类型
	/// </summary>
	public enum MC_MODE_CMD
	{
		/// <summary>
		/// These mode numbers do not match MixCirclePageCmd's order; for example BREATH is 3 here
		/// but 20 there.
		/// </summary>
		APM_GRADIENT = 1, //!< 单键触发渐变
		APM_STREAM = 2,   //!< 单键触发流光
		BREATH = 3,       //!< 呼吸
		GRADIENT = 4,     //!< 渐变
		STREAM = 5,       //!< 流光
		STAR = 6,         //!< 星光
		NORMALLY = 7,     //!< 常亮
		BLINK = 8,        //!< 闪烁
		APM_REPTILE = 9,  //!< 单键爬虫
		TIMER = 10,       //!< 定时
		BUMP = 11,        //!< 点击
		LAZER = 12,       //!< 激光
		HORSE = 13,       //!< 跑马灯
	}
}
