namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 矩阵底部灯光模式枚举类型
	/// </summary>
	public enum MB_MODE_CMD
	{
		/// <summary>
		/// Modes run from 0 to 23 in sequence; DARK sits apart at 254.
		/// </summary>
		NONE = 0,
		EQ = 1,
		NORMALLY = 2,   //!< 常亮
		BREATH = 3,     //!< 呼吸
		GRADIENT = 4,   //!< 渐变
		STREAM = 5,     //!< 流光
		STAR = 6,       //!< 星光
		ROLL = 7,       //!< 卷动
		RIPPLE = 8,     //!< 水波纹
		WIND = 9,       //!< 微风
		WAVE = 10,      //!< 波浪
		LADDER = 11,    //!< 阶梯
		RAIN = 12,      //!< 雨滴
		ASSOCIATE = 13, //!< 联动
		CROSS = 14,     //!< 交错
		BUMP = 15,      //!< 自定义点
		WV = 16,
		ROTATION = 17,  //!< 旋转
		BLINK = 18,     //!< 闪烁
		DONUT = 19,     //!< 甜甜圈
		LOVE = 20,      //!< 爱心
		MOBA = 21,
		FPS = 22,
		HELIX = 23,     //!< 螺旋
		/// <summary>
		/// 254 lies outside the numbered range, which keeps it apart from any added modes.
		/// </summary>
		DARK = 254,
	}
}
