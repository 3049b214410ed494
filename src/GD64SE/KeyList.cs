/*
 * Maps table entries to row-and-column positions on a key grid and labels those positions.
 * VK_TO_INDEX turns an index into a (row, column) pair. EnterDetected overrides a pair for codes
 * whose low byte is 13 and whose bits 8–11 hold 1. IsPhyKey decides whether a pair lies in the
 * block of positions it accepts. keyStr and mouseStr hold display labels: ProgStep.Name reads
 * keyStr by a step's row and column and mouseStr by its button index. The six *_INDEX fields name
 * slots inside mouseStr. All members are static, so the class is only a holder of shared tables
 * and helpers.
 */
namespace RenraDex.Keyboard.GD64SE
{
	public class KeyList
	{
		/// <summary>
		/// Adjusts row and col only when both masks match: the low byte (vkCode &amp; 0xFF) must be
		/// 13 and bits 8–11 (vkCode &amp; 0xF00) must equal 0x100, while higher bits are ignored.
		/// For 269 (0x10D) both tests pass and the pair becomes (4, 20), and 0x110D passes too. For
		/// plain 13 the second mask gives 0, so nothing changes. On a failed test the caller's row
		/// and col keep whatever they held, so they must be filled beforehand. Position (4, 20)
		/// lies inside keyStr's 6×21 bounds.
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
		/// Accepts a pair only when the row is at least 1 and the column at most 13, and rejects
		/// 255 in either coordinate as the no-position marker. The row has no upper limit below
		/// 255, so (5, 13) passes, while (0, 5) fails on the row and (2, 16) or (4, 20) fail on the
		/// column. A true result alone therefore does not keep a row within FullKeyProg.key's five
		/// rows.
		/// </summary>
		public static bool IsPhyKey(byte appRow, byte appCol)
		{
			return appCol != 255 && appRow != 255 && appRow >= 1 && appCol <= 13;
		}

		/// <summary>
		/// Lookup table of (row, column) byte pairs, read as VK_TO_INDEX[i, 0] for the row and
		/// VK_TO_INDEX[i, 1] for the column. Pairs of (255, 255) mark entries with no position.
		/// Every other pair falls within rows 0–5 and columns 0–20, the bounds keyStr accepts, so a
		/// non-255 pair can index keyStr directly. An index past the last entry throws
		/// IndexOutOfRangeException instead of yielding 255. The field is readonly, but the array
		/// elements can still be written.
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
		/// Label table indexed [row, column] with 6 rows and 21 columns; the rectangular
		/// initializer forces every row to the same length. Each label is fetched by a numeric id
		/// once, when the class is first used. Empty strings mark positions without a label, and
		/// ProgStep.Name returns them as they are instead of failing. Some ids repeat, so two
		/// positions share one label: row 4 columns 12 and 15, row 5 columns 11 and 14, 12 and 15,
		/// and 13 and 16.
		/// </summary>
		public static readonly string[,] keyStr = new string[,]
		{
			{
				ObfuscatorRuntime.HiddenStrings.Get(19216),
				"",
				ObfuscatorRuntime.HiddenStrings.Get(19056),
				ObfuscatorRuntime.HiddenStrings.Get(19064),
				ObfuscatorRuntime.HiddenStrings.Get(19072),
				ObfuscatorRuntime.HiddenStrings.Get(19080),
				ObfuscatorRuntime.HiddenStrings.Get(19088),
				ObfuscatorRuntime.HiddenStrings.Get(19096),
				ObfuscatorRuntime.HiddenStrings.Get(19104),
				ObfuscatorRuntime.HiddenStrings.Get(19112),
				ObfuscatorRuntime.HiddenStrings.Get(19120),
				ObfuscatorRuntime.HiddenStrings.Get(19128),
				ObfuscatorRuntime.HiddenStrings.Get(19138),
				ObfuscatorRuntime.HiddenStrings.Get(19148),
				ObfuscatorRuntime.HiddenStrings.Get(35368),
				ObfuscatorRuntime.HiddenStrings.Get(50566),
				ObfuscatorRuntime.HiddenStrings.Get(35378),
				"",
				"",
				"",
				""
			},
			{
				ObfuscatorRuntime.HiddenStrings.Get(19046),
				ObfuscatorRuntime.HiddenStrings.Get(19222),
				ObfuscatorRuntime.HiddenStrings.Get(1086),
				ObfuscatorRuntime.HiddenStrings.Get(19228),
				ObfuscatorRuntime.HiddenStrings.Get(4806),
				ObfuscatorRuntime.HiddenStrings.Get(6026),
				ObfuscatorRuntime.HiddenStrings.Get(19234),
				ObfuscatorRuntime.HiddenStrings.Get(19240),
				ObfuscatorRuntime.HiddenStrings.Get(19246),
				ObfuscatorRuntime.HiddenStrings.Get(19252),
				ObfuscatorRuntime.HiddenStrings.Get(4800),
				ObfuscatorRuntime.HiddenStrings.Get(3516),
				ObfuscatorRuntime.HiddenStrings.Get(19258),
				ObfuscatorRuntime.HiddenStrings.Get(19264),
				ObfuscatorRuntime.HiddenStrings.Get(50584),
				ObfuscatorRuntime.HiddenStrings.Get(19630),
				ObfuscatorRuntime.HiddenStrings.Get(50600),
				ObfuscatorRuntime.HiddenStrings.Get(19276),
				ObfuscatorRuntime.HiddenStrings.Get(19286),
				ObfuscatorRuntime.HiddenStrings.Get(19300),
				ObfuscatorRuntime.HiddenStrings.Get(19314)
			},
			{
				ObfuscatorRuntime.HiddenStrings.Get(19338),
				ObfuscatorRuntime.HiddenStrings.Get(19348),
				ObfuscatorRuntime.HiddenStrings.Get(19354),
				ObfuscatorRuntime.HiddenStrings.Get(19360),
				ObfuscatorRuntime.HiddenStrings.Get(19366),
				ObfuscatorRuntime.HiddenStrings.Get(19372),
				ObfuscatorRuntime.HiddenStrings.Get(19378),
				ObfuscatorRuntime.HiddenStrings.Get(19384),
				ObfuscatorRuntime.HiddenStrings.Get(19390),
				ObfuscatorRuntime.HiddenStrings.Get(19396),
				ObfuscatorRuntime.HiddenStrings.Get(19402),
				ObfuscatorRuntime.HiddenStrings.Get(19408),
				ObfuscatorRuntime.HiddenStrings.Get(19414),
				ObfuscatorRuntime.HiddenStrings.Get(19420),
				ObfuscatorRuntime.HiddenStrings.Get(19158),
				ObfuscatorRuntime.HiddenStrings.Get(19790),
				ObfuscatorRuntime.HiddenStrings.Get(50616),
				ObfuscatorRuntime.HiddenStrings.Get(19426),
				ObfuscatorRuntime.HiddenStrings.Get(19440),
				ObfuscatorRuntime.HiddenStrings.Get(19454),
				ObfuscatorRuntime.HiddenStrings.Get(19468)
			},
			{
				ObfuscatorRuntime.HiddenStrings.Get(19496),
				ObfuscatorRuntime.HiddenStrings.Get(19508),
				ObfuscatorRuntime.HiddenStrings.Get(19514),
				ObfuscatorRuntime.HiddenStrings.Get(19520),
				ObfuscatorRuntime.HiddenStrings.Get(19526),
				ObfuscatorRuntime.HiddenStrings.Get(19532),
				ObfuscatorRuntime.HiddenStrings.Get(19538),
				ObfuscatorRuntime.HiddenStrings.Get(19544),
				ObfuscatorRuntime.HiddenStrings.Get(19550),
				ObfuscatorRuntime.HiddenStrings.Get(19556),
				ObfuscatorRuntime.HiddenStrings.Get(19562),
				ObfuscatorRuntime.HiddenStrings.Get(19568),
				"",
				ObfuscatorRuntime.HiddenStrings.Get(19574),
				ObfuscatorRuntime.HiddenStrings.Get(50636),
				ObfuscatorRuntime.HiddenStrings.Get(50648),
				ObfuscatorRuntime.HiddenStrings.Get(50660),
				ObfuscatorRuntime.HiddenStrings.Get(19588),
				ObfuscatorRuntime.HiddenStrings.Get(19602),
				ObfuscatorRuntime.HiddenStrings.Get(19616),
				""
			},
			{
				ObfuscatorRuntime.HiddenStrings.Get(19642),
				ObfuscatorRuntime.HiddenStrings.Get(19660),
				ObfuscatorRuntime.HiddenStrings.Get(19666),
				ObfuscatorRuntime.HiddenStrings.Get(19672),
				ObfuscatorRuntime.HiddenStrings.Get(19678),
				ObfuscatorRuntime.HiddenStrings.Get(19684),
				ObfuscatorRuntime.HiddenStrings.Get(19690),
				ObfuscatorRuntime.HiddenStrings.Get(19696),
				ObfuscatorRuntime.HiddenStrings.Get(19702),
				ObfuscatorRuntime.HiddenStrings.Get(17728),
				ObfuscatorRuntime.HiddenStrings.Get(19708),
				ObfuscatorRuntime.HiddenStrings.Get(19714),
				ObfuscatorRuntime.HiddenStrings.Get(19732),
				ObfuscatorRuntime.HiddenStrings.Get(19158),
				"",
				ObfuscatorRuntime.HiddenStrings.Get(19732),
				"",
				ObfuscatorRuntime.HiddenStrings.Get(19738),
				ObfuscatorRuntime.HiddenStrings.Get(19752),
				ObfuscatorRuntime.HiddenStrings.Get(19766),
				ObfuscatorRuntime.HiddenStrings.Get(19780)
			},
			{
				ObfuscatorRuntime.HiddenStrings.Get(19800),
				ObfuscatorRuntime.HiddenStrings.Get(19816),
				ObfuscatorRuntime.HiddenStrings.Get(19830),
				"",
				"",
				ObfuscatorRuntime.HiddenStrings.Get(19844),
				"",
				"",
				"",
				ObfuscatorRuntime.HiddenStrings.Get(19858),
				ObfuscatorRuntime.HiddenStrings.Get(19888),
				ObfuscatorRuntime.HiddenStrings.Get(19896),
				ObfuscatorRuntime.HiddenStrings.Get(19902),
				ObfuscatorRuntime.HiddenStrings.Get(19908),
				ObfuscatorRuntime.HiddenStrings.Get(19896),
				ObfuscatorRuntime.HiddenStrings.Get(19902),
				ObfuscatorRuntime.HiddenStrings.Get(19908),
				ObfuscatorRuntime.HiddenStrings.Get(19914),
				"",
				ObfuscatorRuntime.HiddenStrings.Get(19928),
				""
			}
		};

		/// <summary>
		/// Button labels indexed by ProgKey.mouseButton through ProgStep.Name. There are 11
		/// entries, so valid indexes run from 0 to 10, and indexes 0 and 3 hold empty labels. An
		/// index of 11 or higher throws IndexOutOfRangeException.
		/// </summary>
		public static readonly string[] mouseStr = new string[]
		{
			"",
			ObfuscatorRuntime.HiddenStrings.Get(19954),
			ObfuscatorRuntime.HiddenStrings.Get(19968),
			"",
			ObfuscatorRuntime.HiddenStrings.Get(19982),
			ObfuscatorRuntime.HiddenStrings.Get(19996),
			ObfuscatorRuntime.HiddenStrings.Get(20016),
			ObfuscatorRuntime.HiddenStrings.Get(20040),
			ObfuscatorRuntime.HiddenStrings.Get(20060),
			ObfuscatorRuntime.HiddenStrings.Get(20084),
			ObfuscatorRuntime.HiddenStrings.Get(20108)
		};

		/// <summary>
		/// These six values point into mouseStr, so each must stay between 0 and 10. They are plain
		/// static fields, not const or readonly, so any code can reassign them at run time.
		/// </summary>
		public static byte WHEEL_UP_INDEX = 5;

		public static byte WHEEL_DOWN_INDEX = 6;

		public static byte MOUSE_UP_INDEX = 7;

		public static byte MOUSE_DOWN_INDEX = 8;

		public static byte MOUSE_LEFT_INDEX = 9;

		public static byte MOUSE_RIGHT_INDEX = 10;
	}
}
