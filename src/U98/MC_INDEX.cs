namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 矩阵圆灯光索引枚举类型
	/// </summary>
	public enum MC_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		/// <summary>
		/// MODE sits at byte 3; byte 2 has no index here.
		/// </summary>
		MODE = 3,//模式

		SPEED1 = 4,	//速度一
		SPEED2 = 6,	//速度二

		IS_CUSTOM_RGB = 8,//是否自定义 RGB 颜色

		R = 9,//红色
		G = 10,//绿色
		B = 11,//蓝色
	}
}
