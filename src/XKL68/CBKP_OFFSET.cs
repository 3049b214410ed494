/*
 * The value 8 equals the CBKProgStruct bytes before key: 4 + 2 + 1 + 1.
 */
namespace RenraDex.Keyboard.XKL68
{
	public enum CBKP_OFFSET
	{
		INIT_STRUCT_OFFSET = 8,
	}
}
