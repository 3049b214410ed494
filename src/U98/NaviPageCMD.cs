namespace RenraDex.Keyboard.U98
{
	public enum NaviPageCMD
	{
		/// <summary>
		/// 170 and above are the settings and system pages, kept apart from the 16-31 page range.
		/// </summary>
		NULL = 0x00,
		OPEN = 16,
		KEY_PROG = 17,
		MIX_BUTTOM = 18,//!< 矩阵底部灯光
		MIX_ATTACH = 19,//!< 附加灯效
		MIX_TOP = 20,//!< 矩阵灯光（上层）
		MIX_ENTER = 21,//!< 键盘区灯光
		MIX_CIRCLE = 22,//!< 矩阵圆灯光
		COMBO_KEY_PROG = 23,//!< 组合键页面
		SUB_CLOSE = 29,     //!< 子页关闭指令
		SUB_CLOSE_OVER = 30, //!< 子页关闭指令
		CLOSE = 31,

		SETTING = 170,//! 设置页面（170）
		FACTORY_RESET = 204,//! 恢复出厂（204）
		IAP_MODE = 221,//! 升级模式（221）
		LANGUAGE = 253,//! 语言（253）
		ABOUT = 254,//! 关于（254）

		TEST = 255,//修改灯效，位置点击，拖动
	};
}
