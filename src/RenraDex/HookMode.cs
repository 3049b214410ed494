/*
 * Two hook mode values: KB as 1 and FULL as 2.
 */
#pragma warning disable IDE1006 // 命名样式

namespace RenraDex
{
	public enum HookMode
	{
		KB = 0x01,
		FULL = 0x02
	};
}
