/*
 * Command and offset codes for the keyboard protocol. Every index enum here starts with PACK_HEAD
 * at 0 and MASTER at 1, so payload fields begin at offset 2 or later.
 */
namespace RenraDex.Keyboard.GAS68
{
	public enum AboutPageCmd
	{
		OPEN = 16,
		COPY_ID = 17,
		CLOSE = 31,
	}

	public enum BAT_CMD_INDEX
	{
		BAT_LEVEL = 2,
	}

	public enum CRC_INDEX
	{
		CRC_LAYER = 2,
		CRC_VALUE = 3,
	}

	public enum HEAD_CMD
	{
		FAST_CONN = 2,
		HAND = 4,
		MASTER_PROC = 8,
	}

	public enum INDICATOR_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		INDEX = 2,
		ACTIVE = 3,
		MODE = 4,
		R = 5,
		G = 6,
		B = 7,
	}

	public enum INIT_CMD
	{
		/// <summary>
		/// These values are not in numeric order. The CRC codes 193, 194 and 197 equal the
		/// KEY_M1_CRC, KEY_M2_CRC and ME_CRC values of MASTER_CMD.
		/// </summary>
		KEY_M1_CRC_INIT = 193,
		KEY_M2_CRC_INIT = 194,
		ME_CRC_INIT = 197,
		INIT_START = 0,
		DEV_INFO = 240,
		DEV_INIT = 1,
		LAYER_KEY_INIT = 12,
		KEY_M1_INIT = 2,
		KEY_M1_SEQ_INIT = 3,
		KEY_M2_INIT = 4,
		KEY_M2_SEQ_INIT = 5,
		MB_INIT = 6,
		MT_INIT = 7,
		ME_INIT = 8,
		ME_SEQ_INIT = 10,
		MC_INIT = 9,
		MA_INIT = 11,
		INDICATOR_INIT = 13,
		INIT_END = 254,
		DRIVER_SLAVE_TEST = 238,
	}

	public enum INIT_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		INIT_MODE = 2,
		/// <summary>
		/// ALL_PACK_CNT at 3 and CUR_PACK_CNT at 5 each leave a two-byte gap, so the counts span
		/// two bytes. The one-byte last-pack size sits at 7, and data starts at 8.
		/// </summary>
		INIT_ALL_PACK_CNT = 3,
		INIT_CUR_PACK_CNT = 5,
		INIT_LAST_PACK_SIZE = 7,
		INIT_DATA = 8,
	}

	public enum KEY_LAYER_CONFIG_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		KEY_LAYER = 2,
		KEY_LAYER1_ACTIVE = 3,
		LAYER_KEY_ROW = 4,
		LAYER_KEY_COL = 5,
	}

	public enum KeyLayerPageCmd
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31,
	}

	public enum LIGHT_INIT_CMD
	{
		MB_INIT_CMD = 0,
		MT_INIT_CMD = 1,
		ME_INIT_CMD = 2,
		MEC_SEQ_INIT_CMD = 3,
		EQ_INIT_CMD = 4,
	}

	/// <summary>
	/// MASTER_CMD mixes low configuration-block codes with codes from 177 upward. Its CRC entries
	/// share their values with INIT_CMD.
	/// </summary>
	public enum MASTER_CMD
	{
		KEY_M1_CRC = 193,
		KEY_M2_CRC = 194,
		ME_CRC = 197,
		DRIVER_INIT = 0,
		SLAVE_INIT = 1,
		DEV = 2,
		KEY_LAYER = 12,
		KEY = 3,
		KEY_SEQ = 4,
		MB = 5,
		MB_EQ = 6,
		MA = 7,
		MT = 8,
		ME = 9,
		ME_SEQ = 10,
		MC = 11,
		INDICATOR = 13,
		BAT = 177,
		HOOK_OP = 225,
		HOOK_ED = 226,
		DRIVER_OP = 241,
		DRIVER_ED = 242,
		FN_OP = 243,
		FN_ED = 244,
		PLAY_NEXT = 245,
		PLAY_PREVIOUS = 246,
		PLAY_PAUSE = 247,
		SAVE_END = 254,
		FACTORY_RESET = 204,
		IAP_MODE = 221,
	}
}
