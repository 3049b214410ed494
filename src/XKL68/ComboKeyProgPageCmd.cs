/*
 * Page command codes; IMPORT and EXPORT use 32 and 33, above CLOSE at 31, and 19 and 23 to 26 are
 * unused.
 */
namespace RenraDex.Keyboard.XKL68
{
	/// <summary>
	/// 组合键编程页面指令枚举类型
	/// </summary>
	public enum ComboKeyProgPageCmd
	{
		OPEN = 16,
		ADD = 17,
		DEL = 18,
		SAVE = 20,
		CLEAR = 21,
		CHANGE = 22,
		SELECTOR_OPEN = 27,
		SELECTOR_RETURN = 28,
		SUB_CLOSE = 29,
		SUB_CLOSE_OVER = 30,
		CLOSE = 31,

		IMPORT = 32,
		EXPORT = 33,
	}
}
