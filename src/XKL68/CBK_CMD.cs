/*
 * Combo key command byte values, numbered 1 to 8 with no gaps.
 */
namespace RenraDex.Keyboard.XKL68
{
    //枚举类型应放入单独文件才更易于维护
    /// <summary>
    /// 组合键指令枚举类型
    /// </summary>
    public enum CBK_CMD
	{
		CBK_TRIG1_SET = 1,
		CBK_TRIG2_SET = 2,
		CBK_SET = 3,
		CBK_REMOVE = 4,
		CBK_IMPORT = 5,
		CBK_IMPORT_START = 6,
		CBK_IMPORT_GET = 7,
		CBK_CLEAR = 8,
	}
}
