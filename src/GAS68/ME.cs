/*
 * Per-key effect settings. ME_KeyStruct holds a key's lock byte, mode and colour, plus an
 * ME_CustomStruct used by the custom mode. ME_INDEX gives packet offsets, and each editing page
 * has its own command enum.
 */
using System.Security;
using System.Runtime.CompilerServices;

namespace RenraDex.Keyboard.GAS68
{
	public enum ME_CustomPageCMD
	{
		OPEN = 16,
		SAVE = 17,
		RECORD = 18,
		COMPLETE = 19,
		MOUSE_HOOK_PAUSE = 20,
		MOUSE_HOOK_RESUME = 21,
		APPLY_DELAY = 22,
		CANCEL_DELAY = 23,
		CLOSE = 31,
	}

	public struct ME_CustomStruct
	{
		public byte isMulti;
		public byte isRoll;
		public ushort step;
		public uint rollDelay;
		private uint reserved1;
		private uint reserved2;
		private uint reserved3;
		private uint reserved4;
	}

	public enum ME_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		ME_CMD = 2,
		/// <summary>
		/// ME_ALL_STEP takes two bytes, 3 to 4, so the key column starts at 5.
		/// </summary>
		ME_ALL_STEP = 3,
		KEY_COL = 5,
		KEY_ROW = 6,
		IS_LOCK = 7,
		MODE = 8,
		IS_CUSTOM_RGB = 9,
		LED_R = 10,
		LED_G = 11,
		LED_B = 12,
		IS_ROLL = 13,
		/// <summary>
		/// ROLL_DELAY spans bytes 14 to 17, four bytes to match the uint rollDelay, so STEP begins
		/// at 18.
		/// </summary>
		ROLL_DELAY = 14,
		STEP = 18,
	}

	public struct ME_KeyStruct
	{
		public byte locked;
		public byte mode;
		public byte nullA;
		public byte nullB;
		public byte isCustomRGB;
		public byte r;
		public byte g;
		public byte b;
		public ME_CustomStruct custom;
	}

	public enum ME_MODE_CMD
	{
		SINGLE = 1,
		AREA = 2,
		LAZER = 3,
		RIPPLE = 4,
		CUSTOM = 5,
	}

	public enum ME_NormalPageCMD
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31,
	}

	public enum ME_OFFSET
	{
		INIT_STRUCT_OFFSET = 12,
	}

	public enum ME_SinglePageCMD
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31,
	}
}
