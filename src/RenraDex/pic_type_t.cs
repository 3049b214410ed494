/*
 * Picture type: NO_GIF is 0 and GIF follows at 1.
 */
#pragma warning disable IDE1006 // 命名样式

namespace RenraDex
{
	public enum pic_type_t
	{
		NO_GIF = 0x00,
		GIF,
	}
}
