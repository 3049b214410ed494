namespace RenraDex.Keyboard.U98
{
	public enum MixButtomPageCmd
	{
		/// <summary>
		/// Mode pages fill 17 to 39, which overlaps the usual close codes, so closing is moved to
		/// 237-239.
		/// </summary>
		OPEN = 16,
		MB_EQ = 17, //!< EQ 页面
		MB_BREATH = 18, //!< 呼吸页面
		MB_STREAM = 19, //!< 流光页面
		MB_STAR = 20, //!< 星光页面
		MB_NORMALLY = 21, //!< 常亮页面
		MB_GRADIENT = 22, //!< 渐变页面
		MB_ROLL = 23,  //!< 卷动页面
		MB_RIPPLE = 24,  //!< 水波纹页面
		MB_WIND = 25,    //!< 微风页面
		MB_WAVE = 26,    //!< 波浪页面
		MB_LADDER = 27,    //!< 阶梯页面
		MB_RAIN = 28,    //!< 雨滴页面
		MB_ASSOCIATE = 29, //!< 联动页面
		MB_CROSS = 30,    //!< 交错
		MB_BUMP = 31,     //!< 自定义点
		MB_WV = 32,       //!< WV
		MB_ROTATION = 33,      //!< 旋转
		MB_BLINK = 34,       //!< 闪烁
		MB_DONUT = 35,       //!< 甜甜圈
		MB_LOVE = 36,       //!< 爱心
		MB_MOBA = 37,       //!< MOBA
		MB_FPS = 38,       //!< FPS
		MB_HELIX = 39,     //!< 螺旋模式

		/// <summary>
		/// Keep these above the last mode page (39).
		/// </summary>
		SUB_CLOSE = 237, //!< 子页关闭指令
		SUB_CLOSE_OVER = 238, //!< 子页关闭指令
		CLOSE = 239
	};
}
