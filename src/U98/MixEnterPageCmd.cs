namespace RenraDex.Keyboard.U98
{
	public enum MixEnterPageCmd
	{
		/// <summary>
		/// Values 22 and 23 are not used; import, export and the following codes start at 24.
		/// </summary>
		OPEN = 16,
		SINGLE = 17,    //!< 单键触发
		AREA = 18,      //!< 区域触发
		LAZER = 19,     //!< 激光模式
		RIPPLE = 20,    //!< 水波
		PROG = 21,      //!< 自定义模式
		IMPORT = 24,    //!< 导入配置
		EXPORT = 25,    //!< 导出配置
		RESET = 26,			//!< 恢复默认
		LOCK = 27,          //!< 锁定
		SELECTOR_RETURN = 28,      //!< 选择器返回
		SUB_CLOSE = 29,     //!< 子页关闭指令
		SUB_CLOSE_OVER = 30, //!< 子页关闭指令
		CLOSE = 31
	};
}
