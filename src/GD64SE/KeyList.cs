namespace RenraDex.Keyboard.GD64SE
{
	/// <summary>
	/// Static lookup tables that map virtual key codes to matrix positions and matrix positions or
	/// mouse indices to display names.
	/// </summary>
	public class KeyList
	{
		/// <summary>
		/// Overrides row and col only for code 13 whose bits 8 to 11 equal 1, moving it to row 4,
		/// col 20; any other vkCode leaves both ref values as they were.
		/// </summary>
		public static void EnterDetected(int vkCode, ref byte row, ref byte col)
		{
			if ((vkCode & 255) == 13 && (vkCode & 3840) == 256)
			{
				row = 4;
				col = 20;
			}
		}

		/// <summary>
		/// Accepts only columns 0 to 13 and rows from 1 upward; row 0 and the 255 "no position"
		/// marker are rejected.
		/// </summary>
		public static bool IsPhyKey(byte appRow, byte appCol)
		{
			return appCol != 255 && appRow != 255 && appRow >= 1 && appCol <= 13;
		}

		/// <summary>
		/// Indexed by virtual key code, giving {row, col}; {255, 255} means the code has no matrix
		/// position. There are 255 entries, so valid codes are 0 to 254. Example: code 8 gives row
		/// 1, col 13, and code 65 gives row 3, col 1.
		/// </summary>
		public static readonly byte[,] VK_TO_INDEX = new byte[,]
		{
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 1, 13 }, { 2, 0 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 3, 13 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 0, 16 }, { 3, 0 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 1, 0 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 5, 5 }, { 1, 16 }, { 2, 16 }, { 2, 15 }, { 1, 15 }, { 5, 11 }, { 4, 12 }, { 5, 13 },
			{ 5, 12 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 0, 14 }, { 1, 14 }, { 4, 13 }, { 255, 255 },
			{ 1, 10 }, { 1, 1 }, { 1, 2 }, { 1, 3 }, { 1, 4 }, { 1, 5 }, { 1, 6 }, { 1, 7 },
			{ 1, 8 }, { 1, 9 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 3, 1 }, { 4, 5 }, { 4, 3 }, { 3, 3 }, { 2, 3 }, { 3, 4 }, { 3, 5 },
			{ 3, 6 }, { 2, 8 }, { 3, 7 }, { 3, 8 }, { 3, 9 }, { 4, 7 }, { 4, 6 }, { 2, 9 },
			{ 2, 10 }, { 2, 1 }, { 2, 4 }, { 3, 2 }, { 2, 5 }, { 2, 7 }, { 4, 4 }, { 2, 2 },
			{ 4, 2 }, { 2, 6 }, { 4, 1 }, { 5, 1 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 5, 17 }, { 4, 17 }, { 4, 18 }, { 4, 19 }, { 3, 17 }, { 3, 18 }, { 3, 19 }, { 2, 17 },
			{ 2, 18 }, { 2, 19 }, { 1, 19 }, { 2, 20 }, { 4, 20 }, { 1, 20 }, { 5, 19 }, { 1, 18 },
			{ 0, 2 }, { 0, 3 }, { 0, 4 }, { 0, 5 }, { 0, 6 }, { 0, 7 }, { 0, 8 }, { 0, 9 },
			{ 0, 10 }, { 0, 11 }, { 0, 12 }, { 0, 13 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 1, 17 }, { 0, 15 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 4, 0 }, { 4, 11 }, { 5, 0 }, { 255, 255 }, { 5, 2 }, { 5, 9 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 3, 10 }, { 1, 12 }, { 4, 8 }, { 1, 11 }, { 4, 9 }, { 4, 10 },
			{ 0, 0 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
			{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 2, 11 }, { 2, 13 }, { 2, 12 }, { 3, 11 }
		};

		/// <summary>
		/// Key names indexed [row, col] with positions from VK_TO_INDEX. Its 6 rows by 21 columns
		/// cover every position that table uses, up to row 5 and col 20. An empty string marks a
		/// position with no name.
		/// </summary>
		public static readonly string[,] keyStr = new string[,]
		{
			{
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19216),
				"",
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19056),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19064),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19072),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19080),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19088),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19096),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19104),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19112),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19120),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19128),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19138),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19148),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(35368),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(50566),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(35378),
				"",
				"",
				"",
				""
			},
			{
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19046),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19222),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(1086),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19228),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(4806),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(6026),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19234),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19240),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19246),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19252),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(4800),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(3516),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19258),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19264),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(50584),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19630),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(50600),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19276),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19286),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19300),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19314)
			},
			{
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19338),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19348),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19354),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19360),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19366),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19372),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19378),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19384),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19390),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19396),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19402),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19408),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19414),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19420),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19158),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19790),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(50616),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19426),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19440),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19454),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19468)
			},
			{
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19496),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19508),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19514),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19520),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19526),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19532),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19538),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19544),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19550),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19556),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19562),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19568),
				"",
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19574),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(50636),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(50648),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(50660),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19588),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19602),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19616),
				""
			},
			{
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19642),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19660),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19666),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19672),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19678),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19684),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19690),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19696),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19702),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(17728),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19708),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19714),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19732),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19158),
				"",
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19732),
				"",
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19738),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19752),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19766),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19780)
			},
			{
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19800),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19816),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19830),
				"",
				"",
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19844),
				"",
				"",
				"",
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19858),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19888),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19896),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19902),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19908),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19896),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19902),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19908),
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19914),
				"",
				MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19928),
				""
			}
		};

		/// <summary>
		/// Mouse action names indexed by ModKey/ProgKey mouseButton. Entries 0 and 3 are empty, and
		/// indices 5 to 10 match the *_INDEX fields below.
		/// </summary>
		public static readonly string[] mouseStr = new string[]
		{
			"",
			MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19954),
			MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19968),
			"",
			MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19982),
			MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19996),
			MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(20016),
			MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(20040),
			MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(20060),
			MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(20084),
			MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(20108)
		};

		/// <summary>
		/// These are static but not readonly, so changing one shifts which mouseStr entry it points
		/// to.
		/// </summary>
		public static byte WHEEL_UP_INDEX = 5;

		public static byte WHEEL_DOWN_INDEX = 6;

		public static byte MOUSE_UP_INDEX = 7;

		public static byte MOUSE_DOWN_INDEX = 8;

		public static byte MOUSE_LEFT_INDEX = 9;

		public static byte MOUSE_RIGHT_INDEX = 10;
	}
}
