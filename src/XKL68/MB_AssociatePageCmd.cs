namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 联动页面指令枚举类型
	/// </summary>
	public enum MB_AssociatePageCmd
	{
		/// <summary>
		/// Value 19 is not used.
		/// </summary>
		OPEN = 16,    //!< 打开页面
		ADD = 17,   //!< 添加
		APPLAY = 18, //!< 应用
		DELETE = 20,  //!< 删除
		CLEAR = 21,   //!< 清空
		MOVE_UP = 22,   //!< 向上移动
		MOVE_DOWN = 23,    //!< 向下移动

		SELECTOR_OPEN = 27, //!< 选择器打开
		SELECTOR_RETURN = 28, //!< 选择器返回

		/// <summary>
		/// Closing runs in three stages: start the animation, report it finished, then destroy the
		/// page.
		/// </summary>
		SUB_CLOSE = 29,  //!< 关闭子页面，启动关闭动画
		SUB_CLOSE_OVER = 30, //!< 子页面关闭动画完成，通知主页面页面已经关闭
		CLOSE = 31           //!< 关闭页面，设置页面销毁
	};
}
