/*
 * Provides static lookup tables that turn stored key and mouse codes into display strings. keyStr
 * is a 6×19 grid read as keyStr[row, col], and mouseStr is an 11-entry list read by button number,
 * as ProgStep.Name does for steps of type 0 and 1. VK_TO_INDEX holds row and column pairs, and
 * EnterDetected can override a chosen pair. The *_INDEX fields hold the values 5 through 10, all
 * within mouseStr's 0–10 range.
 */
using System.Security.Cryptography;

namespace RenraDex.Keyboard.BraveRel
{
    public class KeyList
	{
		/// <summary>
		/// Six rows of nineteen strings, filled once when the class initializes; an empty string
		/// marks a position with no label, so a lookup there yields an empty name rather than null.
		/// </summary>
		public static readonly string[,] keyStr = new string[,]
		{
			{ ObfuscatorRuntime.HiddenStrings.Get(19046), "", ObfuscatorRuntime.HiddenStrings.Get(19056), ObfuscatorRuntime.HiddenStrings.Get(19064), ObfuscatorRuntime.HiddenStrings.Get(19072), ObfuscatorRuntime.HiddenStrings.Get(19080), ObfuscatorRuntime.HiddenStrings.Get(19088), ObfuscatorRuntime.HiddenStrings.Get(19096), ObfuscatorRuntime.HiddenStrings.Get(19104), ObfuscatorRuntime.HiddenStrings.Get(19112), ObfuscatorRuntime.HiddenStrings.Get(19120), ObfuscatorRuntime.HiddenStrings.Get(19128), ObfuscatorRuntime.HiddenStrings.Get(19138), ObfuscatorRuntime.HiddenStrings.Get(19148), ObfuscatorRuntime.HiddenStrings.Get(19158), ObfuscatorRuntime.HiddenStrings.Get(19168), ObfuscatorRuntime.HiddenStrings.Get(19178), ObfuscatorRuntime.HiddenStrings.Get(19190), ObfuscatorRuntime.HiddenStrings.Get(19202) },
			{ ObfuscatorRuntime.HiddenStrings.Get(19216), ObfuscatorRuntime.HiddenStrings.Get(19222), ObfuscatorRuntime.HiddenStrings.Get(1086), ObfuscatorRuntime.HiddenStrings.Get(19228), ObfuscatorRuntime.HiddenStrings.Get(4806), ObfuscatorRuntime.HiddenStrings.Get(6026), ObfuscatorRuntime.HiddenStrings.Get(19234), ObfuscatorRuntime.HiddenStrings.Get(19240), ObfuscatorRuntime.HiddenStrings.Get(19246), ObfuscatorRuntime.HiddenStrings.Get(19252), ObfuscatorRuntime.HiddenStrings.Get(4800), ObfuscatorRuntime.HiddenStrings.Get(3516), ObfuscatorRuntime.HiddenStrings.Get(19258), ObfuscatorRuntime.HiddenStrings.Get(19264), ObfuscatorRuntime.HiddenStrings.Get(19276), ObfuscatorRuntime.HiddenStrings.Get(19286), ObfuscatorRuntime.HiddenStrings.Get(19300), ObfuscatorRuntime.HiddenStrings.Get(19314), ObfuscatorRuntime.HiddenStrings.Get(19328) },
			{ ObfuscatorRuntime.HiddenStrings.Get(19338), ObfuscatorRuntime.HiddenStrings.Get(19348), ObfuscatorRuntime.HiddenStrings.Get(19354), ObfuscatorRuntime.HiddenStrings.Get(19360), ObfuscatorRuntime.HiddenStrings.Get(19366), ObfuscatorRuntime.HiddenStrings.Get(19372), ObfuscatorRuntime.HiddenStrings.Get(19378), ObfuscatorRuntime.HiddenStrings.Get(19384), ObfuscatorRuntime.HiddenStrings.Get(19390), ObfuscatorRuntime.HiddenStrings.Get(19396), ObfuscatorRuntime.HiddenStrings.Get(19402), ObfuscatorRuntime.HiddenStrings.Get(19408), ObfuscatorRuntime.HiddenStrings.Get(19414), ObfuscatorRuntime.HiddenStrings.Get(19420), ObfuscatorRuntime.HiddenStrings.Get(19426), ObfuscatorRuntime.HiddenStrings.Get(19440), ObfuscatorRuntime.HiddenStrings.Get(19454), ObfuscatorRuntime.HiddenStrings.Get(19468), ObfuscatorRuntime.HiddenStrings.Get(19482) },
			{ ObfuscatorRuntime.HiddenStrings.Get(19496), ObfuscatorRuntime.HiddenStrings.Get(19508), ObfuscatorRuntime.HiddenStrings.Get(19514), ObfuscatorRuntime.HiddenStrings.Get(19520), ObfuscatorRuntime.HiddenStrings.Get(19526), ObfuscatorRuntime.HiddenStrings.Get(19532), ObfuscatorRuntime.HiddenStrings.Get(19538), ObfuscatorRuntime.HiddenStrings.Get(19544), ObfuscatorRuntime.HiddenStrings.Get(19550), ObfuscatorRuntime.HiddenStrings.Get(19556), ObfuscatorRuntime.HiddenStrings.Get(19562), ObfuscatorRuntime.HiddenStrings.Get(19568), "", ObfuscatorRuntime.HiddenStrings.Get(19574), ObfuscatorRuntime.HiddenStrings.Get(19588), ObfuscatorRuntime.HiddenStrings.Get(19602), ObfuscatorRuntime.HiddenStrings.Get(19616), "", ObfuscatorRuntime.HiddenStrings.Get(19630) },
			{ ObfuscatorRuntime.HiddenStrings.Get(19642), ObfuscatorRuntime.HiddenStrings.Get(19660), ObfuscatorRuntime.HiddenStrings.Get(19666), ObfuscatorRuntime.HiddenStrings.Get(19672), ObfuscatorRuntime.HiddenStrings.Get(19678), ObfuscatorRuntime.HiddenStrings.Get(19684), ObfuscatorRuntime.HiddenStrings.Get(19690), ObfuscatorRuntime.HiddenStrings.Get(19696), ObfuscatorRuntime.HiddenStrings.Get(19702), ObfuscatorRuntime.HiddenStrings.Get(17728), ObfuscatorRuntime.HiddenStrings.Get(19708), "", ObfuscatorRuntime.HiddenStrings.Get(19714), ObfuscatorRuntime.HiddenStrings.Get(19732), ObfuscatorRuntime.HiddenStrings.Get(19738), ObfuscatorRuntime.HiddenStrings.Get(19752), ObfuscatorRuntime.HiddenStrings.Get(19766), ObfuscatorRuntime.HiddenStrings.Get(19780), ObfuscatorRuntime.HiddenStrings.Get(19790) },
			{ ObfuscatorRuntime.HiddenStrings.Get(19800), ObfuscatorRuntime.HiddenStrings.Get(19816), ObfuscatorRuntime.HiddenStrings.Get(19830), "", "", ObfuscatorRuntime.HiddenStrings.Get(19844), "", "", "", ObfuscatorRuntime.HiddenStrings.Get(19858), ObfuscatorRuntime.HiddenStrings.Get(19872), ObfuscatorRuntime.HiddenStrings.Get(19888), ObfuscatorRuntime.HiddenStrings.Get(19896), ObfuscatorRuntime.HiddenStrings.Get(19902), ObfuscatorRuntime.HiddenStrings.Get(19908), ObfuscatorRuntime.HiddenStrings.Get(19914), ObfuscatorRuntime.HiddenStrings.Get(19928), "", ObfuscatorRuntime.HiddenStrings.Get(19942) }
		};

        /// <summary>
        /// Entries 0 and 3 are empty; valid indexes run from 0 to 10, and a larger mouseButton
        /// makes ProgStep.Name throw IndexOutOfRangeException.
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
            ObfuscatorRuntime.HiddenStrings.Get(20108),
        };

        /// <summary>
        /// Each entry is a {row, col} pair. Every pair is either both 255 or has a row of 0–5 and a
        /// column of 0–18, which fit keyStr's bounds. A 255 pair would throw if passed to keyStr,
        /// so it has to be checked before indexing. The array reference is readonly, but its bytes
        /// can still be written.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,] {
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {1,13},    {2,0},     {255,255}, {255,255}, {255,255}, {3,13},    {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {2,18},    {3,0},     {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {0,0},     {255,255}, {255,255}, {255,255}, {255,255},
            {5,5},     {0,16},    {0,17},    {4,18},    {3,18},    {5,12},    {4,13},    {5,14},
            {5,13},    {255,255}, {255,255}, {255,255}, {0,18},    {0,15},    {0,14},    {255,255},
            {1,10},    {1,1},     {1,2},     {1,3},     {1,4},     {1,5},     {1,6},     {1,7},
            {1,8},     {1,9},     {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {3,1},     {4,5},     {4,3},     {3,3},     {2,3},     {3,4},     {3,5},
            {3,6},     {2,8},     {3,7},     {3,8},     {3,9},     {4,7},     {4,6},     {2,9},
            {2,10},    {2,1},     {2,4},     {3,2},     {2,5},     {2,7},     {4,4},     {2,2},
            {4,2},     {2,6},     {4,1},     {5,1},     {255,255}, {5,18},    {255,255}, {255,255},
            {5,15},    {4,14},    {4,15},    {4,16},    {3,14},    {3,15},    {3,16},    {2,14},
            {2,15},    {2,16},    {1,16},    {2,17},    {4,17},    {1,17},    {5,16},    {1,15},
            {0,2},     {0,3},     {0,4},     {0,5},     {0,6},     {0,7},     {0,8},     {0,9},
            {0,10},    {0,11},    {0,12},    {0,13},    {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {1,14},    {1,18},    {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {4,0},     {4,12},    {5,0},     {5,10},    {5,2},     {5,9},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {3,10},    {1,12},    {4,8},     {1,11},
            {4,9},     {4,10},    {1,0},     {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {2,11},    {2,13},    {2,12},    {3,11},    {255,255},
            {255,255}, {255,255}
        };

		/// <summary>
		/// These public static fields are not readonly, so any assignment changes the value for
		/// every later reader in the process.
		/// </summary>
		public static byte WHEEL_UP_INDEX = 5;

		public static byte WHEEL_DOWN_INDEX = 6;

		public static byte MOUSE_UP_INDEX = 7;

		public static byte MOUSE_DOWN_INDEX = 8;

		public static byte MOUSE_LEFT_INDEX = 9;

		public static byte MOUSE_RIGHT_INDEX = 10;

		/// <summary>
		/// Splits vkCode into its low byte and bits 8–11. Only when the low byte is 13 and those
		/// bits equal exactly 0x100 does it overwrite row and col with 4 and 17; otherwise both
		/// refs keep the caller's values.
		/// </summary>
		public static void EnterDetected(int vkCode, ref byte row, ref byte col)
		{
			int vkcode = vkCode & 0xFF;
			int flags = vkCode & 0xF00;
			// For example, 0x10D gives vkcode 13 and flags 256, so the pair becomes (4, 17). 0x00D
			// gives flags 0 and 0x30D gives flags 0x300, and both leave the pair unchanged. Bits
			// above 0xFFF are masked off, so 0x110D also matches.
			if(vkcode == 13 && flags == 256)
			{
				row = 4;
				col = 17;
			}
		}

	}
}
