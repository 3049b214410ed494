/*
 * Static lookup tables that translate between codes, grid positions and display strings for key,
 * mouse and media entries. VK_TO_INDEX turns an index into a (row, col) pair, with 255 marking no
 * position, and that pair indexes the 6 by 21 keyStr label table. EnterDetected can overwrite a
 * pair the caller already holds for certain combined code values. IsPhyKey, AppToPhyIndex and
 * PhyToAppIndex convert between this row numbering and one that is one row lower. The static
 * constructor fills every table once, before any member is first used.
 */
using System.Windows;
using System.Windows.Input;
using RenraDex.Keyboard.Class;

namespace RenraDex.Keyboard.XKL68
{
	public class KeyList
	{
		/// <summary>
		/// Has 223 (row, col) entries, so indexing past 222 throws IndexOutOfRangeException. Rows
		/// stay within 0 to 5 and columns within 0 to 20, matching the bounds of keyStr.
		/// </summary>
		public static readonly byte[,] VK_TO_INDEX;

		/// <summary>
		/// Labels indexed by [row, col], 6 by 21, filled in the static constructor; some cells are
		/// assigned empty strings.
		/// </summary>
		public static readonly string[,] keyStr;

		/// <summary>
		/// Eleven labels; positions 5 to 10 are named by the index fields below.
		/// </summary>
		public static readonly string[] mouseStr;

		/// <summary>
		/// WHEEL_UP_INDEX through MOUSE_RIGHT_INDEX are set to 5 through 10 in the static
		/// constructor and index into mouseStr.
		/// </summary>
		public static byte WHEEL_UP_INDEX;

		public static byte WHEEL_DOWN_INDEX;

		public static byte MOUSE_UP_INDEX;

		public static byte MOUSE_DOWN_INDEX;

		public static byte MOUSE_LEFT_INDEX;

		public static byte MOUSE_RIGHT_INDEX;

		/// <summary>
		/// Two rows of eight labels; the second row gets EncodedStrings values only at positions 1
		/// to 3.
		/// </summary>
		public static readonly string[,] mediaStr;

		/// <summary>
		/// Sixteen distinct powers of two, so any set of them can be OR-ed into one mask and each
		/// tested back with AND.
		/// </summary>
		public static uint[] ScanValueList;

		/// <summary>
		/// Writes (4, 20) only when the low eight bits of vkCode equal 13 and bits 8 to 11 equal 1
		/// (3840 is 0xF00, 256 is 0x100). Otherwise row and col keep the caller's values. Higher
		/// bits are ignored. Example: 269 (0x10D) and 0x110D both match, but 13 alone fails the
		/// second test.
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
		/// True only when neither value is 255, appRow is at least 1 and appCol is at most 15.
		/// Examples: (0, 5) gives false, (3, 15) true, (3, 16) false and (255, 2) false. appRow has
		/// no upper bound here, so (200, 0) passes.
		/// </summary>
		public static bool IsPhyKey(byte appRow, byte appCol)
		{
			bool result;
			if (appCol != 255 && appRow != 255)
			{
				if (!(appRow >= 1 && appCol <= 15))
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
		{
			// Shifts only the row down by one; appCol is passed by ref but left unchanged. Byte
			// arithmetic wraps row 0 to 255, a case that IsPhyKey's appRow >= 1 test excludes.
			appRow = (byte)(appRow - 1);
		}

		public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
		{
			// Reverses AppToPhyIndex on the row only; row 255 wraps to 0.
			appRow = (byte)(appRow + 1);
		}

		/// <summary>
		/// Every member is static, so an instance holds no state.
		/// </summary>
		public KeyList()
		{
		}

		/// <summary>
		/// Runs once, before the first access to any static member, and assigns every table and
		/// index field.
		/// </summary>
		static KeyList()
		{
			// Example: entry 13 is (3, 13), so its label is keyStr[3, 13], and entry 48 is (1,
			// 10). Entries 97 and 108 both hold (4, 17), so the table cannot be inverted uniquely.
			VK_TO_INDEX = new byte[,]
			{
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 1, 13 }, { 2, 0 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 3, 13 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 5, 16 }, { 3, 0 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 1, 0 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 5, 6 }, { 1, 15 }, { 2, 15 }, { 2, 16 }, { 1, 16 }, { 5, 13 }, { 4, 14 }, { 5, 15 },
				{ 5, 14 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 1, 14 }, { 0, 16 }, { 2, 14 }, { 255, 255 },
				{ 1, 10 }, { 1, 1 }, { 1, 2 }, { 1, 3 }, { 1, 4 }, { 1, 5 }, { 1, 6 }, { 1, 7 },
				{ 1, 8 }, { 1, 9 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 3, 1 }, { 4, 6 }, { 4, 4 }, { 3, 3 }, { 2, 3 }, { 3, 4 }, { 3, 5 },
				{ 3, 6 }, { 2, 8 }, { 3, 7 }, { 3, 8 }, { 3, 9 }, { 4, 8 }, { 4, 7 }, { 2, 9 },
				{ 2, 10 }, { 2, 1 }, { 2, 4 }, { 3, 2 }, { 2, 5 }, { 2, 7 }, { 4, 5 }, { 2, 2 },
				{ 4, 3 }, { 2, 6 }, { 4, 2 }, { 5, 1 }, { 255, 255 }, { 4, 15 }, { 255, 255 }, { 255, 255 },
				{ 5, 17 }, { 4, 17 }, { 4, 18 }, { 4, 19 }, { 3, 17 }, { 3, 18 }, { 3, 19 }, { 2, 17 },
				{ 2, 18 }, { 2, 19 }, { 1, 19 }, { 2, 20 }, { 4, 17 }, { 1, 20 }, { 5, 19 }, { 1, 18 },
				{ 0, 1 }, { 0, 2 }, { 0, 3 }, { 0, 4 }, { 0, 5 }, { 0, 6 }, { 0, 7 }, { 0, 8 },
				{ 0, 9 }, { 0, 10 }, { 0, 11 }, { 0, 12 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 1, 17 }, { 4, 16 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 4, 0 }, { 4, 12 }, { 5, 0 }, { 5, 12 }, { 5, 2 }, { 5, 10 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 3, 10 }, { 1, 12 }, { 4, 9 }, { 1, 11 }, { 4, 10 }, { 4, 11 },
				{ 0, 17 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 }, { 255, 255 },
				{ 255, 255 }, { 255, 255 }, { 255, 255 }, { 2, 11 }, { 2, 13 }, { 2, 12 }, { 3, 11 }
			};
			// Builds the label grid in a local and assigns keyStr only after every cell is set.
			string[,] array = new string[6, 21];
			// Row 0 leaves cells 0, 13 to 15 and 20 as empty strings.
			array[0, 0] = "";
			array[0, 1] = EncodedStrings.Get(19056);
			array[0, 2] = EncodedStrings.Get(19064);
			array[0, 3] = EncodedStrings.Get(19072);
			array[0, 4] = EncodedStrings.Get(19080);
			array[0, 5] = EncodedStrings.Get(19088);
			array[0, 6] = EncodedStrings.Get(19096);
			array[0, 7] = EncodedStrings.Get(19104);
			array[0, 8] = EncodedStrings.Get(19112);
			array[0, 9] = EncodedStrings.Get(19120);
			array[0, 10] = EncodedStrings.Get(19128);
			array[0, 11] = EncodedStrings.Get(19138);
			array[0, 12] = EncodedStrings.Get(19148);
			array[0, 13] = "";
			array[0, 14] = "";
			array[0, 15] = "";
			array[0, 16] = EncodedStrings.Get(19168);
			array[0, 17] = EncodedStrings.Get(19216);
			// Uses the same id as keyStr[1, 15]; likewise keyStr[0, 19] shares its id with
			// keyStr[2, 15].
			array[0, 18] = EncodedStrings.Get(19190);
			array[0, 19] = EncodedStrings.Get(19178);
			array[0, 20] = "";
			// Rows 1 and 2 assign an EncodedStrings value to all 21 cells.
			array[1, 0] = EncodedStrings.Get(19046);
			array[1, 1] = EncodedStrings.Get(19222);
			array[1, 2] = EncodedStrings.Get(1086);
			array[1, 3] = EncodedStrings.Get(19228);
			array[1, 4] = EncodedStrings.Get(4806);
			array[1, 5] = EncodedStrings.Get(6026);
			array[1, 6] = EncodedStrings.Get(19234);
			array[1, 7] = EncodedStrings.Get(19240);
			array[1, 8] = EncodedStrings.Get(19246);
			array[1, 9] = EncodedStrings.Get(19252);
			array[1, 10] = EncodedStrings.Get(4800);
			array[1, 11] = EncodedStrings.Get(3516);
			array[1, 12] = EncodedStrings.Get(19258);
			array[1, 13] = EncodedStrings.Get(19264);
			array[1, 14] = EncodedStrings.Get(35368);
			array[1, 15] = EncodedStrings.Get(19190);
			array[1, 16] = EncodedStrings.Get(19630);
			array[1, 17] = EncodedStrings.Get(19276);
			array[1, 18] = EncodedStrings.Get(19286);
			array[1, 19] = EncodedStrings.Get(19300);
			array[1, 20] = EncodedStrings.Get(19314);
			array[2, 0] = EncodedStrings.Get(19338);
			array[2, 1] = EncodedStrings.Get(19348);
			array[2, 2] = EncodedStrings.Get(19354);
			array[2, 3] = EncodedStrings.Get(19360);
			array[2, 4] = EncodedStrings.Get(19366);
			array[2, 5] = EncodedStrings.Get(19372);
			array[2, 6] = EncodedStrings.Get(19378);
			array[2, 7] = EncodedStrings.Get(19384);
			array[2, 8] = EncodedStrings.Get(19390);
			array[2, 9] = EncodedStrings.Get(19396);
			array[2, 10] = EncodedStrings.Get(19402);
			array[2, 11] = EncodedStrings.Get(19408);
			array[2, 12] = EncodedStrings.Get(19414);
			array[2, 13] = EncodedStrings.Get(19420);
			array[2, 14] = EncodedStrings.Get(19158);
			array[2, 15] = EncodedStrings.Get(19178);
			array[2, 16] = EncodedStrings.Get(19790);
			array[2, 17] = EncodedStrings.Get(19426);
			array[2, 18] = EncodedStrings.Get(19440);
			array[2, 19] = EncodedStrings.Get(19454);
			array[2, 20] = EncodedStrings.Get(19468);
			// Row 3 leaves cells 12, 14 to 16 and 20 empty.
			array[3, 0] = EncodedStrings.Get(19496);
			array[3, 1] = EncodedStrings.Get(19508);
			array[3, 2] = EncodedStrings.Get(19514);
			array[3, 3] = EncodedStrings.Get(19520);
			array[3, 4] = EncodedStrings.Get(19526);
			array[3, 5] = EncodedStrings.Get(19532);
			array[3, 6] = EncodedStrings.Get(19538);
			array[3, 7] = EncodedStrings.Get(19544);
			array[3, 8] = EncodedStrings.Get(19550);
			array[3, 9] = EncodedStrings.Get(19556);
			array[3, 10] = EncodedStrings.Get(19562);
			array[3, 11] = EncodedStrings.Get(19568);
			array[3, 12] = "";
			array[3, 13] = EncodedStrings.Get(19574);
			array[3, 14] = "";
			array[3, 15] = "";
			array[3, 16] = "";
			array[3, 17] = EncodedStrings.Get(19588);
			array[3, 18] = EncodedStrings.Get(19602);
			array[3, 19] = EncodedStrings.Get(19616);
			array[3, 20] = "";
			// Row 4 leaves cells 1 and 13 empty. Cell 20 is assigned, which is the pair
			// EnterDetected writes.
			array[4, 0] = EncodedStrings.Get(19642);
			array[4, 1] = "";
			array[4, 2] = EncodedStrings.Get(19660);
			array[4, 3] = EncodedStrings.Get(19666);
			array[4, 4] = EncodedStrings.Get(19672);
			array[4, 5] = EncodedStrings.Get(19678);
			array[4, 6] = EncodedStrings.Get(19684);
			array[4, 7] = EncodedStrings.Get(19690);
			array[4, 8] = EncodedStrings.Get(19696);
			array[4, 9] = EncodedStrings.Get(19702);
			array[4, 10] = EncodedStrings.Get(17728);
			array[4, 11] = EncodedStrings.Get(19708);
			array[4, 12] = EncodedStrings.Get(19714);
			array[4, 13] = "";
			array[4, 14] = EncodedStrings.Get(19732);
			array[4, 15] = EncodedStrings.Get(19942);
			array[4, 16] = EncodedStrings.Get(19328);
			array[4, 17] = EncodedStrings.Get(19738);
			array[4, 18] = EncodedStrings.Get(19752);
			array[4, 19] = EncodedStrings.Get(19766);
			array[4, 20] = EncodedStrings.Get(19780);
			// Row 5 leaves cells 3 to 5, 7 to 9, 18 and 20 empty.
			array[5, 0] = EncodedStrings.Get(19800);
			array[5, 1] = EncodedStrings.Get(19816);
			array[5, 2] = EncodedStrings.Get(19830);
			array[5, 3] = "";
			array[5, 4] = "";
			array[5, 5] = "";
			array[5, 6] = EncodedStrings.Get(19844);
			array[5, 7] = "";
			array[5, 8] = "";
			array[5, 9] = "";
			array[5, 10] = EncodedStrings.Get(19858);
			array[5, 11] = EncodedStrings.Get(19888);
			array[5, 12] = EncodedStrings.Get(19872);
			array[5, 13] = EncodedStrings.Get(19896);
			array[5, 14] = EncodedStrings.Get(19902);
			array[5, 15] = EncodedStrings.Get(19908);
			array[5, 16] = EncodedStrings.Get(60504);
			array[5, 17] = EncodedStrings.Get(19914);
			array[5, 18] = "";
			array[5, 19] = EncodedStrings.Get(19928);
			array[5, 20] = "";
			keyStr = array;
			// Entries 0 and 3 are empty strings.
			mouseStr = new string[]
			{
				"",
				EncodedStrings.Get(19954),
				EncodedStrings.Get(19968),
				"",
				EncodedStrings.Get(19982),
				EncodedStrings.Get(19996),
				EncodedStrings.Get(20016),
				EncodedStrings.Get(20040),
				EncodedStrings.Get(20060),
				EncodedStrings.Get(20084),
				EncodedStrings.Get(20108)
			};
			// mouseStr has exactly 11 entries, so MOUSE_RIGHT_INDEX at 10 is its last valid index.
			KeyList.WHEEL_UP_INDEX = 5;
			KeyList.WHEEL_DOWN_INDEX = 6;
			KeyList.MOUSE_UP_INDEX = 7;
			KeyList.MOUSE_DOWN_INDEX = 8;
			KeyList.MOUSE_LEFT_INDEX = 9;
			KeyList.MOUSE_RIGHT_INDEX = 10;
			// A 2 by 8 grid, indexed as [row, position].
			mediaStr = new string[,]
			{
				{
					EncodedStrings.Get(24908),
					EncodedStrings.Get(24928),
					EncodedStrings.Get(24944),
					EncodedStrings.Get(24964),
					EncodedStrings.Get(24984),
					EncodedStrings.Get(24996),
					EncodedStrings.Get(25008),
					EncodedStrings.Get(25038)
				},
				{
					"",
					EncodedStrings.Get(25060),
					EncodedStrings.Get(25082),
					EncodedStrings.Get(25102),
					"",
					"",
					"",
					""
				}
			};
			// Not in ascending order: for example, 16 (1 << 4) comes before 2 and 1, and 128 is
			// last.
			KeyList.ScanValueList = new uint[]
			{
				16u,
				2u,
				1u,
				64u,
				256u,
				512u,
				4096u,
				2048u,
				8192u,
				32768u,
				1048576u,
				4194304u,
				16777216u,
				8u,
				4u,
				128u
			};
		}
	}
}
