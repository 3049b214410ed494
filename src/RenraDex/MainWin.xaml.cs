/*
 * Main page command codes. They cover SEARCH_DEVICE, an exit code and often an IAP exit code for
 * each keyboard model, and general codes near the top of the byte range for closing sub-pages,
 * language and testing.
 */
#pragma warning disable 0219

namespace RenraDex
{
	public enum MainPageCMD
	{
		SEARCH_DEVICE = 0x00,
		S87_EXIT = 0x01,
		/// <summary>
		/// For the earlier models, the IAP exit code is the exit code plus 0x10. For example, S87
		/// uses 0x01 and 0x11, and Mix64 uses 0x27 and 0x37.
		/// </summary>
		S87_IAP_EXIT = 0x11,
		GK104P_EXIT = 0x03,
		GK104P_IAP_EXIT = 0x13,
		S64_EXIT = 0x4,
		S64_IAP_EXIT = 0x14,
		Pro64_EXIT = 0x5,
		Pro64_IAP_EXIT = 0x15,
		SK98_EXIT = 0x6,
		SK98_IAP_EXIT = 0x16,
		SK87_EXIT = 0x7,
		SK87_IAP_EXIT = 0x17,
		LightSync_EXIT = 0x9,
		WIRE1_EXIT = 0x0A,
		WIRE1_IAP_EXIT = 0x1A,
		Pro21_EXIT = 0x0B,
		Pro21_IAP_EXIT = 0x1B,
		Pro96_EXIT = 0x0C,
		Pro96_IAP_EXIT = 0x1C,
		Pro17_EXIT = 0x0D,
		Pro17_IAP_EXIT = 0x1D,
		SK61_EXIT = 0x0E,
		SK61_IAP_EXIT = 0x1E,
		Mon65_EXIT = 0x0F,
		Mon65_IAP_EXIT = 0x1F,
		Pro84_EXIT = 0x21,
		Pro84_IAP_EXIT = 0x31,
		SK108_EXIT = 0x22,
		SK108_IAP_EXIT = 0x32,
		IFD68_EXIT = 0x23,
		IFD68_IAP_EXIT = 0x33,
		GD64SE_EXIT = 0x24,
		GD64SE_IAP_EXIT = 0x34,
		IFDNL68_EXIT = 0x25,
		IFDNL68_IAP_EXIT = 0x35,
		WELCOME_EXIT = 0x26,
		//MIX64
		Mix64_EXIT = 0x27,
		Mix64_IAP_EXIT = 0x37,
		GD64S_EXIT = 0x28,
		GD64S_IAP_EXIT = 0x38,
		FENVAVO_PRO_EXIT = 0x29,
		FENVAVO_PRO_IAP_EXIT = 0x39,
		/// <summary>
		/// Some models have a single code, either exit or IAP exit only. 0x3A to 0x3D are all
		/// single codes of this kind, as is LightSync at 0x09.
		/// </summary>
		FENVAVO_MINI_EXIT = 0x3A,
		//Pro96Max
		Pro96MAX_IAP_EXIT = 0x3B,
		//SK87Max
		SK87MAX_IAP_EXIT = 0x3C,
		//SK98Max
		SK98MAX_IAP_EXIT = 0x3D,
		/// <summary>
		/// From here on, where a model has both codes, the IAP exit code is the next value after
		/// its exit code. For example, SK68 uses 0x3E and 0x3F, and YU65 uses 0x69 and 0x6A.
		/// </summary>
		SK68_EXIT = 0x3E,
		SK68_IAP_EXIT = 0x3F,
		Mix96_EXIT = 0x40,
		Mix96_IAP_EXIT = 0x41,
		//Pro84_2
		Pro84_2_IAP_EXIT = 0x42,
		//Mix64Se
		MixSe64_EXIT = 0x43,
		MixSe64_IAP_EXIT = 0x44,
		//SK87_2
		SK87MAX_2_IAP_EXIT = 0x45,
		//BraveRel
		BraveRel_EXIT = 0x46,
		BraveRel_IAP_EXIT = 0x47,
		//SK108Max
		SK108MAX_IAP_EXIT = 0x48,
		GAS68_EXIT = 0x49,
		GAS68_IAP_EXIT = 0x4A,
		MIX64_562_IAP_EXIT = 0x4B,
		M64F_EXIT = 0x4C,
		M64F_IAP_EXIT = 0x4D,
		BraveRel_Max_EXIT = 0x4F,
		BraveRel_Max_IAP_EXIT = 0x50,
		M96F_EXIT = 0x51,
		M96F_IAP_EXIT = 0x52,
		M75F_EXIT = 0x53,
		M75F_IAP_EXIT = 0x54,
		LT64_EXIT = 0x55,
		LT64_IAP_EXIT = 0x56,
		LT67_EXIT = 0x57,
		LT67_IAP_EXIT = 0x58,

		XKL68_EXIT = 0x59,
		XKL68_IAP_EXIT = 0x5a,

		SK75_EXIT = 0x5b,
		SK75_IAP_EXIT = 0x5c,

		U87_EXIT = 0x5d,
		U87_IAP_EXIT = 0x5e,

		U98_EXIT = 0x5f,
		U98_IAP_EXIT = 0x60,

		MC65_EXIT = 0x61,
		MC65_IAP_EXIT = 0x62,

		M96FV2_IAP_EXIT = 0x63,

		ID68_EXIT = 0x64,
		ID68_IAP_EXIT = 0x65,

		BG64M_IAP_EXIT = 0x66,
		
		MOON65_EXIT = 0x67,
		MOON65_IAP_EXIT = 0x68,

		YU65_EXIT = 0x69,
		YU65_IAP_EXIT = 0x6A,

		//子界面退出命令
		SUB_CLOSE = 0xED,
		/// <summary>
		/// SUB_CLOSE at 0xED and SUB_CLOSE_OVER at 0xEE sit far above the model codes, which end at
		/// 0x6A, so the two ranges don't overlap.
		/// </summary>
		SUB_CLOSE_OVER = 0xEE,
		LANGUAGE = 0xFD,
		TEST = 0xFF,
	}
}
