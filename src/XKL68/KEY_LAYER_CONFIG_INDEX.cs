namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 按键层配置索引枚举类型
	/// </summary>
	public enum KEY_LAYER_CONFIG_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		/// <summary>
		/// The layer key's row is at byte 4 and its column at byte 5.
		/// </summary>
		KEY_LAYER = 2,
		KEY_LAYER1_ACTIVE = 3,

		/** 层切换按键值 */
		LAYER_KEY_ROW = 4,	//! 单键行位置
		LAYER_KEY_COL = 5,	//! 单键列位置
	}
}
