/*
 * Command byte values numbered 1 to 8, with no gaps between them.
 */
namespace RenraDex.Keyboard.U98
{
	/// <summary>
	/// 矩阵顶部灯光指令枚举类型
	/// </summary>
	public enum MT_CMD
	{
		SINGLE = 1,
		ROW = 2,
		WASD = 3,
		ARROW = 4,
		ALL_SET = 5,
		ALL_RESET = 6,
		ALL_DATA_START = 7,
		ALL_DATA_GET = 8,
	}
}
