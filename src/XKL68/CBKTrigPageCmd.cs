/*
 * Trigger page command codes from 16 to 31; the values 20, 21 and 30 are unused.
 */
namespace RenraDex.Keyboard.XKL68
{
	/// <summary>
	/// 组合键触发器页面指令枚举类型
	/// </summary>
	public enum CBKTrigPageCmd
	{
		OPEN = 16,
		SAVE = 17,
		RECORD = 18,
		COMPLETE = 19,
		APPLY_DELAY = 22,
		CANCEL_DELAY = 23,
		CLEAR = 24,
		NEXT = 25,
		MOD = 26,
		PROG = 27,
		MEDIA = 28,
		SELECTOR_RETURN = 29,
		CLOSE = 31,
	}
}
