/*
 * Keeps static lookup data for a grid of 6 rows by 21 columns: a table of byte row/column pairs, a
 * label for each grid cell, labels for mouse actions and a set of mouse index values. A pair of
 * 0xFF bytes marks a table entry with no grid position. EnterDetected adjusts a row and column
 * passed by reference. IsPhyKey accepts a pair only if neither byte is 0xFF, the row is at least 1
 * and the column is at most 14, so (0,5), (3,15) and (0xFF,2) fail while (5,14) passes. Both label
 * arrays are filled once, during type initialization.
 */
namespace RenraDex.Keyboard.GAS68
{
    public class KeyList
    {
        /// <summary>
        /// Two-column byte table in which each entry holds a grid row and column that can index
        /// keyStr, and {0xFF,0xFF} marks an entry with no position. Every pair other than 0xFF
        /// stays within keyStr's bounds (rows 0 to 5, columns 0 to 20). The table has fewer than
        /// 256 entries, so an index taken straight from a full byte can run past its end and throw
        /// IndexOutOfRangeException. readonly only fixes the array reference, so its bytes can
        /// still be written.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,]{
             {0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{1,13},{2,00},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{3,13},{0xFF,0xFF},{0xFF,0xFF},
             {0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{3,15},{3,00},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{1,00},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},
             {5,05},{3,14},{4,14},{3,16},{2,16},{5,12},{4,13},{5,14},{5,13},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{1,15},{1,16},{2,14},{0xFF,0xFF},
             {1,10},{1,01},{1,02},{1,03},{1,04},{1,05},{1,06},{1,07},{1,08},{1,09},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},
             {0xFF,0xFF},{3,01},{4,05},{4,03},{3,03},{2,03},{3,04},{3,05},{3,06},{2,08},{3,07},{3,08},{3,09},{4,07},{4,06},{2,09},
             {2,10},{2,01},{2,04},{3,02},{2,05},{2,07},{4,04},{2,02},{4,02},{2,06},{4,01},{5,01},{0xFF,0xFF},{5,15},{0xFF,0xFF},{0xFF,0xFF},
             {5,17},{4,17},{4,18},{4,19},{3,17},{3,18},{3,19},{2,17},{2,18},{2,19},{1,19},{2,20},{0xFF,0xFF},{1,20},{5,19},{1,18},
             {0,02},{0,03},{0,04},{0,05},{0,06},{0,07},{0,08},{0,09},{0,10},{0,11},{0,12},{0,13},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},
             {0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},
             {1,17},{2,15},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},
             {4,00},{4,12},{5,00},{5,11},{5,02},{5,09},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},
             {0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{3,10},{1,12},{4,08},{1,11},{4,09},{4,10},
             {1,14},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},
             {0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{0xFF,0xFF},{2,11},{2,13},{2,12},{3,11}
        };


        /// <summary>
        /// Labels laid out by [row, column] in 6 rows of 21 columns, matching the pairs in
        /// VK_TO_INDEX. Empty strings mark cells with no label, and row 0 has labels only in
        /// columns 0 and 2 to 13. Each Messages.StringTable.Get call runs once, when the class is
        /// first initialized, and its result is stored here.
        /// </summary>
        public static readonly string[,] keyStr = new string[,]{
            {
                Messages.StringTable.Get(19216), "", Messages.StringTable.Get(19056), Messages.StringTable.Get(19064), Messages.StringTable.Get(19072), Messages.StringTable.Get(19080), Messages.StringTable.Get(19088),
                Messages.StringTable.Get(19096), Messages.StringTable.Get(19104), Messages.StringTable.Get(19112), Messages.StringTable.Get(19120), Messages.StringTable.Get(19128), Messages.StringTable.Get(19138), Messages.StringTable.Get(19148),
                "", "", "", "", "", "", ""
            },{
                Messages.StringTable.Get(19046), Messages.StringTable.Get(19222), Messages.StringTable.Get(1086), Messages.StringTable.Get(19228), Messages.StringTable.Get(4806), Messages.StringTable.Get(6026), Messages.StringTable.Get(19234),
                Messages.StringTable.Get(19240), Messages.StringTable.Get(19246), Messages.StringTable.Get(19252), Messages.StringTable.Get(4800), Messages.StringTable.Get(3516), Messages.StringTable.Get(19258), Messages.StringTable.Get(19264),
                Messages.StringTable.Get(19216), Messages.StringTable.Get(35368), Messages.StringTable.Get(19168), Messages.StringTable.Get(19276), Messages.StringTable.Get(19286), Messages.StringTable.Get(19300), Messages.StringTable.Get(19314)
            },{
                Messages.StringTable.Get(19338), Messages.StringTable.Get(19348), Messages.StringTable.Get(19354), Messages.StringTable.Get(19360), Messages.StringTable.Get(19366), Messages.StringTable.Get(19372), Messages.StringTable.Get(19378),
                Messages.StringTable.Get(19384), Messages.StringTable.Get(19390), Messages.StringTable.Get(19396), Messages.StringTable.Get(19402), Messages.StringTable.Get(19408), Messages.StringTable.Get(19414), Messages.StringTable.Get(19420),
                Messages.StringTable.Get(19158), Messages.StringTable.Get(19328), Messages.StringTable.Get(19630), Messages.StringTable.Get(19426), Messages.StringTable.Get(19440), Messages.StringTable.Get(19454), Messages.StringTable.Get(19468)
            },{
                Messages.StringTable.Get(19496), Messages.StringTable.Get(19508), Messages.StringTable.Get(19514), Messages.StringTable.Get(19520), Messages.StringTable.Get(19526), Messages.StringTable.Get(19532), Messages.StringTable.Get(19538),
                Messages.StringTable.Get(19544), Messages.StringTable.Get(19550), Messages.StringTable.Get(19556), Messages.StringTable.Get(19562), Messages.StringTable.Get(19568), "", Messages.StringTable.Get(19574),
                Messages.StringTable.Get(60496), Messages.StringTable.Get(19482), Messages.StringTable.Get(100670), Messages.StringTable.Get(19588), Messages.StringTable.Get(19602), Messages.StringTable.Get(19616), ""
            },{
                Messages.StringTable.Get(19642), Messages.StringTable.Get(19660), Messages.StringTable.Get(19666), Messages.StringTable.Get(19672), Messages.StringTable.Get(19678), Messages.StringTable.Get(19684), Messages.StringTable.Get(19690),
                Messages.StringTable.Get(19696), Messages.StringTable.Get(19702), Messages.StringTable.Get(17728), Messages.StringTable.Get(19708), "", Messages.StringTable.Get(19714), Messages.StringTable.Get(19732),
                Messages.StringTable.Get(60514), "", "", Messages.StringTable.Get(19738), Messages.StringTable.Get(19752), Messages.StringTable.Get(19766), Messages.StringTable.Get(19780)
            },{
                Messages.StringTable.Get(19800), Messages.StringTable.Get(19816), Messages.StringTable.Get(19830), "", "", Messages.StringTable.Get(19844), "",
                "", "", Messages.StringTable.Get(19858), Messages.StringTable.Get(19888), Messages.StringTable.Get(25164), Messages.StringTable.Get(19896), Messages.StringTable.Get(19902),
                Messages.StringTable.Get(19908), Messages.StringTable.Get(19942), "", Messages.StringTable.Get(19914), "", Messages.StringTable.Get(19928), ""
            }
        };

        /// <summary>
        /// Mouse action labels at indexes 0 to 10, with entries 0 and 3 empty. The index values set
        /// below, 5 to 10, all fall within this array.
        /// </summary>
        public static readonly string[] mouseStr = new string[]{"", Messages.StringTable.Get(19954), Messages.StringTable.Get(19968), "", Messages.StringTable.Get(19982), Messages.StringTable.Get(19996), Messages.StringTable.Get(20016), Messages.StringTable.Get(20040), Messages.StringTable.Get(20060), Messages.StringTable.Get(20084), Messages.StringTable.Get(20108)};


        /// <summary>
        /// These indices are public static but neither readonly nor const, so any code can reassign
        /// them at run time.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;

        /// <summary>
        /// 鼠标上下左右索引
        /// </summary>
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;

        /// <summary>
        /// Rewrites row and col to 4 and 20 only when the low byte of vkCode is 13 and bits 8 to 11
        /// equal exactly 1. Otherwise both ref values are left as passed in, so the caller must set
        /// them beforehand. For example, 0x10D gives 0x0D and 0x100, so row 4 and col 20; 0x00D and
        /// 0x30D leave them unchanged. Bits above 11 are not checked, so 0x110D also matches.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            //检测到了回车钮, 需要特殊处理
            if ((vkCode & 0xFF) == 13 && (vkCode & 0xF00) == 0x100)
            {
                // Row 4, column 20 is the last column of keyStr, so the rewritten pair can still
                // index it.
                row = 4;
                col = 20;
            }
        }

        /// <summary>
        /// 判断行列是否是GAS68物理按键
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol) => (appCol != 0xFF && appRow != 0xFF && appRow >= 1 && appCol <= 14);
    }
}
