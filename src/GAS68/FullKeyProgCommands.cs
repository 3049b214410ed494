/*
 * Command codes for the full-key programming and media pages, with OPEN at 16 and CLOSE at 31,
 * plus KEY_PROG_INDEX byte offsets into key programming packets.
 */
namespace RenraDex.Keyboard.GAS68
{
	public enum FKP_OFFSET
	{
		INIT_STRUCT_OFFSET = 8,
	}

	public enum FullKeyProgPageCmd
	{
		OPEN = 16,
		MOD = 17,
		PROG = 18,
		MEDIA = 19,
		RESET = 21,
		LOCK = 22,
		SELECTOR_RETURN = 23,
		SUB_CLOSE = 29,
		SUB_CLOSE_OVER = 30,
		CLOSE = 31,
	}

	public enum KEY_PROG_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		KEY_CMD_TYPE = 2,
		KEY_ALL_STEP = 18,
		KEY_ROW = 3,
		KEY_COL = 4,
		KEY_MODE = 5,
		KEY_TYPE = 6,
		DES_ROW = 7,
		DES_COL = 8,
		DES_MOUSE_BUTTON = 9,
		DES_MOUSE_X = 10,
		DES_MOUSE_Y = 12,
		DES_MOUSE_WHEEL = 14,
		MODE = 15,
		KEY_HOT_INTERVAL = 16,
		/// <summary>
		/// The values from here on repeat earlier ones such as 6 and 8, so turning an offset back
		/// into a name with Enum.ToString is ambiguous.
		/// </summary>
		KEY_STEP = 6,
		KEY_IS_ROLL = 8,
		PROG_NULL = 9,
		KEY_ROLL_DELAY = 10,
		MEIDA_BYTE = 6,
		MEIDA_DATA = 7,
		MEIDA_UP_CLEAR = 8,
		MEIDA_NULL = 9,
	}

	public enum MediaModePageCmd
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31,
	}
}
