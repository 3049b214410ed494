namespace RenraDex.Keyboard.U98
{
	public enum MixTopPageCmd
	{
		/// <summary>
		/// RESET is 27, so value 26 is left unused here.
		/// </summary>
		OPEN = 16,
		NORMALLY = 17, //!< 常亮
		BREATH = 18,   //!< 呼吸
		GRADIENT = 19, //!< 渐变
		IMPORT = 24,    //!< 导入配置
		EXPORT = 25,    //!< 导出配置
		RESET = 27,			//!< 恢复默认
		SELECTOR_RETURN = 28,      //!< 选择器返回
		SUB_CLOSE = 29,     //!< 子页关闭指令
		SUB_CLOSE_OVER = 30, //!< 子页关闭指令
		CLOSE = 31
	};
}
