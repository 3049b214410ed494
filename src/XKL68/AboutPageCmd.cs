/*
 * About-page command codes; COPY_ID and LAG_TEST sit between OPEN and CLOSE.
 */
namespace RenraDex.Keyboard.XKL68
{
	/// <summary>
	/// “关于”页面指令枚举类型
	/// </summary>
	public enum AboutPageCmd
	{
		OPEN = 16,
		COPY_ID = 17,
		LAG_TEST = 18,
		CLOSE = 31
	}
}
