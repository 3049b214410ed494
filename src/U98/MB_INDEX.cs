namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 矩阵底部灯光索引枚举类型
	/// </summary>
	public enum MB_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		MODE = 2,//模式
		DIR = 3,//方向

		/// <summary>
		/// Each speed is 16-bit: SPEED1 uses bytes 4-5 and SPEED2 uses bytes 6-7.
		/// </summary>
		SPEED1 = 4,	//速度一
		SPEED2 = 6,	//速度二

		IS_CUSTOM_RGB = 8,//是否自定义 RGB 颜色

		R = 9,//红色
		G = 10,//绿色
		B = 11,//蓝色

		/// <summary>
		/// In EQ mode, bytes 8-11 are reused for EQ fields instead of the colour.
		/// </summary>
		EQ_MODE = IS_CUSTOM_RGB,//EQ 模式
		EQ_BUTTOM_MODE = R,//EQ 按键模式
		EQ_MAIN_GAIN = G,//主增益
		EQ_SPEC_GAIN = B//频谱增益
	}
}
