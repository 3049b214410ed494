namespace RenraDex.Keyboard.U98
{
	public enum MixAttachPageCmd
	{
		/// <summary>
		/// Both sub-close codes, 29 and 30, sit just below CLOSE.
		/// </summary>
		OPEN = 16,
		MA_RIPPLE = 17, //!< MA 水波纹灯效
		MA_LASER = 18,  //!< MA 激光灯效
		SUB_CLOSE = 29,     //!< 子页关闭指令
		SUB_CLOSE_OVER = 30, //!< 子页关闭指令
		CLOSE = 31
	};
}
