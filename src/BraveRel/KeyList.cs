using System.Security.Cryptography;

namespace RenraDex.Keyboard.BraveRel
{
    /// <summary>
    /// Lookup tables that turn a key position or mouse code into its display name, and a
    /// virtual-key code into a key position.
    /// </summary>
    public class KeyList
	{
		/// <summary>
		/// Display names by [row, column], 6 rows by 19 columns. An empty string marks a grid cell
		/// with no key, so its name shows blank.
		/// </summary>
		public static readonly string[,] keyStr = new string[,]
		{
			{ MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19046), "", MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19056), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19064), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19072), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19080), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19088), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19096), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19104), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19112), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19120), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19128), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19138), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19148), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19158), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19168), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19178), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19190), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19202) },
			{ MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19216), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19222), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(1086), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19228), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(4806), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(6026), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19234), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19240), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19246), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19252), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(4800), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(3516), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19258), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19264), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19276), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19286), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19300), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19314), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19328) },
			{ MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19338), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19348), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19354), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19360), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19366), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19372), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19378), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19384), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19390), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19396), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19402), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19408), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19414), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19420), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19426), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19440), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19454), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19468), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19482) },
			{ MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19496), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19508), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19514), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19520), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19526), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19532), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19538), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19544), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19550), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19556), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19562), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19568), "", MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19574), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19588), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19602), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19616), "", MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19630) },
			{ MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19642), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19660), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19666), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19672), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19678), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19684), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19690), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19696), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19702), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(17728), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19708), "", MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19714), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19732), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19738), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19752), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19766), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19780), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19790) },
			{ MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19800), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19816), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19830), "", "", MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19844), "", "", "", MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19858), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19872), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19888), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19896), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19902), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19908), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19914), MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19928), "", MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(19942) }
		};

        /// <summary>
        /// Display names for mouse actions, indexed by a step's mouseButton value. Indices 0 and 3
        /// are empty. The valid range is 0 to 10, matching the *_INDEX fields below.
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
            MlaiFgCV25W8mjFowGM.CINYUpC3kqR2iGMoWc8.qW4ph6tM0oa(20108),
        };

        /// <summary>
        /// Maps a virtual-key code, used as the first index, to {row, column} in keyStr. {255,255}
        /// means the code has no key on the grid, so callers must check for 255 before indexing
        /// keyStr. For example, code 8 gives {1,13} and code 65 gives {3,1}. The table holds 226
        /// entries, so codes 0 to 225 are valid and higher codes would overrun it.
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
            {255,255}, {255,255}, {4,0},     {4,12},    {5,0},     {5,10},    {5,2},     {5,9},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {3,10},    {1,12},    {4,8},     {1,11},
            {4,9},     {4,10},    {1,0},     {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255}, {255,255},
            {255,255}, {255,255}, {255,255}, {2,11},    {2,13},    {2,12},    {3,11},    {255,255},
            {255,255}, {255,255}
        };

		/// <summary>
		/// Positions in mouseStr for the wheel and pointer-move actions. These are static but not
		/// readonly, so any code can reassign them.
		/// </summary>
		public static byte WHEEL_UP_INDEX = 5;

		public static byte WHEEL_DOWN_INDEX = 6;

		public static byte MOUSE_UP_INDEX = 7;

		public static byte MOUSE_DOWN_INDEX = 8;

		public static byte MOUSE_LEFT_INDEX = 9;

		public static byte MOUSE_RIGHT_INDEX = 10;

		/// <summary>
		/// Overrides a position only for Enter carrying the 0x100 flag. Plain Enter keeps whatever
		/// VK_TO_INDEX gave it. Any other input leaves row and col untouched, so callers must set
		/// them first.
		/// </summary>
		public static void EnterDetected(int vkCode, ref byte row, ref byte col)
		{
			// The low 8 bits hold the virtual-key code and bits 8 to 11 hold flags. For example,
			// 0x10D gives code 13 with flags 0x100, which remaps to row 4, column 17.
			int vkcode = vkCode & 0xFF;
			int flags = vkCode & 0xF00;
			if(vkcode == 13 && flags == 256)
			{
				row = 4;
				col = 17;
			}
		}

	}
}
