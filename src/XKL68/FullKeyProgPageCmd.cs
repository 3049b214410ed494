/*
 * Page command codes from 16 to 31; the values 20 and 26 to 28 are unused.
 */
namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 键盘编程页面指令枚举类型
	/// </summary>
	public enum FullKeyProgPageCmd
	{
		OPEN = 16,
		MOD = 17,
		PROG = 18,
		MEDIA = 19,
		RESET = 21,
		LOCK = 22,
		SELECTOR_RETURN = 23,

		IMPORT = 24,
		EXPORT = 25,

		SUB_CLOSE = 29,
		SUB_CLOSE_OVER = 30,
		CLOSE = 31
	}
}
