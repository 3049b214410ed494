namespace RenraDex.Keyboard.U98
{
	public enum ProgModePageCmd
	{
		/// <summary>
		/// Values 20 and 21 are not used.
		/// </summary>
		OPEN = 16,            //!< 打开
		SAVE = 17,            //!< 保存
		RECORD = 18,          //!< 自定义录制
		COMPLETE = 19,        //!< 录制完成
		APPLY_DELAY = 22,       //!< 编程应用延时
		CANCEL_DELAY = 23,      //!< 取消延时应用
		CLOSE = 31            //!< 关闭
	}
}
