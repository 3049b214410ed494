/*
 * Translates incoming key codes into (row, column) cells of an on-screen key grid, and supplies
 * the localized label for each cell, mouse action and media function. A code indexes VK_TO_INDEX
 * to get a pair. EnterDetected may then override that pair for one flagged code, and the final
 * pair indexes keyStr for its text. IsPhyKey decides whether a grid cell belongs to the physical
 * key matrix. AppToPhyIndex and PhyToAppIndex convert between the grid's rows and the matrix's
 * rows by shifting the row by one. All members are static, so every caller shares the same tables.
 */
namespace RenraDex.Keyboard.M64F
{
    public class KeyList
    {
        /// <summary>
        /// One {row, column} pair per code from 0x00 through 0xDE, 223 entries in all; indexing
        /// with a code above 0xDE throws IndexOutOfRangeException. A pair of 0xFF, 0xFF means the
        /// code has no cell, and IsPhyKey rejects it. Every other pair lies in rows 0x00–0x05 and
        /// columns 0x00–0x14. That is the same 6 by 21 shape as keyStr, so a looked-up pair can
        /// index keyStr directly.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,]
        {

            // 0x00 - 0x0f   
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
            { 0x01, 0x0D }, { 0x02, 0x00 }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0x03, 0x0D }, { 0xff, 0xff }, { 0xff, 0xff },

            // 0x10 - 0x1f   
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0x00, 0x10 }, { 0x03, 0x00 }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0x01, 0x00 }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
  
            // 0x20 - 0x2f   
            { 0x05, 0x05 }, { 0x01, 0x10 }, { 0x02, 0x10 }, { 0x02, 0x0f }, { 0x01, 0x0f }, { 0x05, 0x0B }, { 0x04, 0x0C }, { 0x05, 0x0D },
            { 0x05, 0x0C }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0x00, 0x0E }, { 0x01, 0x0E }, { 0x04, 0x0D }, { 0xff, 0xff },
                
            // 0x30 - 0x3f   
            { 0x01, 0x0A }, { 0x01, 0x01 }, { 0x01, 0x02 }, { 0x01, 0x03 }, { 0x01, 0x04 }, { 0x01, 0x05 }, { 0x01, 0x06 }, { 0x01, 0x07 },
            { 0x01, 0x08 }, { 0x01, 0x09 }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
                 
            // 0x40 - 0x4f   
            { 0xff, 0xff }, { 0x03, 0x01 }, { 0x04, 0x05 }, { 0x04, 0x03 }, { 0x03, 0x03 }, { 0x02, 0x03 }, { 0x03, 0x04 }, { 0x03, 0x05 },
            { 0x03, 0x06 }, { 0x02, 0x08 }, { 0x03, 0x07 }, { 0x03, 0x08 }, { 0x03, 0x09 }, { 0x04, 0x07 }, { 0x04, 0x06 }, { 0x02, 0x09 },
                
            // 0x50 - 0x5f   
            { 0x02, 0x0A }, { 0x02, 0x01 }, { 0x02, 0x04 }, { 0x03, 0x02 }, { 0x02, 0x05 }, { 0x02, 0x07 }, { 0x04, 0x04 }, { 0x02, 0x02 },
            { 0x04, 0x02 }, { 0x02, 0x06 }, { 0x04, 0x01 }, { 0x05, 0x01 }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
                   
            // 0x60 - 0x6f   
            { 0x05, 0x11 }, { 0x04, 0x11 }, { 0x04, 0x12 }, { 0x04, 0x13 }, { 0x03, 0x11 }, { 0x03, 0x12 }, { 0x03, 0x13 }, { 0x02, 0x11 },
            { 0x02, 0x12 }, { 0x02, 0x13 }, { 0x01, 0x13 }, { 0x02, 0x14 }, { 0x04, 0x14 }, { 0x01, 0x14 }, { 0x05, 0x13 }, { 0x01, 0x12 },
              
            // 0x70 - 0x7f   
            { 0x00, 0x02 }, { 0x00, 0x03 }, { 0x00, 0x04 }, { 0x00, 0x05 }, { 0x00, 0x06 }, { 0x00, 0x07 }, { 0x00, 0x08 }, { 0x00, 0x09 },
            { 0x00, 0x0A }, { 0x00, 0x0B }, { 0x00, 0x0C }, { 0x00, 0x0D }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
              
            // 0x80 - 0x8f   
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
             
            // 0x90 - 0x9f   
            { 0x01, 0x11 }, { 0x00, 0x0F }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
              
            // 0xa0 - 0xaf   
            { 0x04, 0x00 }, { 0x04, 0x0B }, { 0x05, 0x00 }, { 0xff, 0xff }, { 0x05, 0x02 }, { 0x05, 0x09 }, { 0xff, 0xff }, { 0xff, 0xff },
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
             
            // 0xb0 - 0xbf   
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
            { 0xff, 0xff }, { 0xff, 0xff }, { 0x03, 0x0A }, { 0x01, 0x0C }, { 0x04, 0x08 }, { 0x01, 0x0B }, { 0x04, 0x09 }, { 0x04, 0x0A },
               
            // 0xc0 - 0xcf   
            { 0x00, 0x00 }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },

            // 0xd0 - 0xde   
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff },
            { 0xff, 0xff }, { 0xff, 0xff }, { 0xff, 0xff }, { 0x02, 0x0B }, { 0x02, 0x0D }, { 0x02, 0x0C }, { 0x03, 0x0B },
        };

        /// <summary>
        /// Label for each grid cell, indexed [row, column], with 6 rows of 21 entries to match
        /// VK_TO_INDEX. The SysLanguage calls run once, when the class is first initialized, so the
        /// stored text is whatever they returned at that moment. An empty string marks a cell with
        /// no label.
        /// </summary>
        public static readonly string[,] keyStr = new string[,] {
            { "", "", SysLanguage.GetModeStr(1), SysLanguage.GetModeStr(2), SysLanguage.GetModeStr(3), SysLanguage.GetModeStr(4), SysLanguage.GetModeStr(5),
              SysLanguage.GetModeStr(6), SysLanguage.GetModeStr(7), SysLanguage.GetModeStr(8), SysLanguage.GetModeStr(9), SysLanguage.GetModeStr(10), SysLanguage.GetModeStr(11),
              SysLanguage.GetKeyStr(12), SysLanguage.GetKeyStr(13), SysLanguage.GetModeStr(12), "", "", "", "", ""},

            { SysLanguage.GetModeStr(0), SysLanguage.GetModeStr(13), SysLanguage.GetModeStr(27), SysLanguage.GetModeStr(14), SysLanguage.GetModeStr(28), SysLanguage.GetModeStr(29),
              SysLanguage.GetModeStr(15), SysLanguage.GetModeStr(16), SysLanguage.GetModeStr(17), SysLanguage.GetModeStr(18), SysLanguage.GetModeStr(30), SysLanguage.GetModeStr(31),
              SysLanguage.GetModeStr(19), SysLanguage.GetModeStr(20), SysLanguage.GetKeyStr(14), SysLanguage.GetKeyStr(15), SysLanguage.GetKeyStr(16),
              SysLanguage.GetModeStr(22), SysLanguage.GetModeStr(23), SysLanguage.GetModeStr(24), SysLanguage.GetModeStr(25) },

            { SysLanguage.GetModeStr(26), SysLanguage.GetModeStr(35), SysLanguage.GetModeStr(36), SysLanguage.GetModeStr(37), SysLanguage.GetModeStr(38), SysLanguage.GetModeStr(39),
              SysLanguage.GetModeStr(40), SysLanguage.GetModeStr(41), SysLanguage.GetModeStr(42), SysLanguage.GetModeStr(43), SysLanguage.GetModeStr(44), SysLanguage.GetModeStr(45),
              SysLanguage.GetModeStr(46), SysLanguage.GetModeStr(47), SysLanguage.GetKeyStr(17), SysLanguage.GetModeStr(48), SysLanguage.GetModeStr(49), SysLanguage.GetModeStr(50),
              SysLanguage.GetModeStr(51), SysLanguage.GetModeStr(52), SysLanguage.GetModeStr(53) },

            { SysLanguage.GetModeStr(86), SysLanguage.GetModeStr(99), SysLanguage.GetModeStr(100), SysLanguage.GetModeStr(101), SysLanguage.GetModeStr(102), SysLanguage.GetModeStr(103),
             SysLanguage.GetModeStr(104), SysLanguage.GetModeStr(105), SysLanguage.GetModeStr(106), SysLanguage.GetModeStr(107), SysLanguage.GetModeStr(108), SysLanguage.GetModeStr(109),
             "", SysLanguage.GetModeStr(111), SysLanguage.GetKeyStr(18), SysLanguage.GetKeyStr(19), SysLanguage.GetKeyStr(20), SysLanguage.GetModeStr(122),
             SysLanguage.GetModeStr(123), SysLanguage.GetModeStr(124), "" },

            { SysLanguage.GetModeStr(129), SysLanguage.GetModeStr(137), SysLanguage.GetModeStr(155), SysLanguage.GetModeStr(156), SysLanguage.GetModeStr(157), SysLanguage.GetModeStr(158),
             SysLanguage.GetModeStr(159), SysLanguage.GetModeStr(160), SysLanguage.GetModeStr(161), SysLanguage.GetModeStr(32),
             SysLanguage.GetModeStr(164), SysLanguage.GetModeStr(165), SysLanguage.GetModeStr(167), SysLanguage.GetModeStr(57), "", SysLanguage.GetModeStr(167),
             "", SysLanguage.GetModeStr(168), SysLanguage.GetModeStr(58), SysLanguage.GetModeStr(59), SysLanguage.GetModeStr(169) },

            { SysLanguage.GetModeStr(55), SysLanguage.GetModeStr(68), SysLanguage.GetModeStr(69), "", "", SysLanguage.GetModeStr(70),
              "", "", "", SysLanguage.GetModeStr(71), SysLanguage.GetModeStr(72), SysLanguage.GetModeStr(73),
              SysLanguage.GetModeStr(74), SysLanguage.GetModeStr(75), SysLanguage.GetModeStr(73), SysLanguage.GetModeStr(74), SysLanguage.GetModeStr(75), SysLanguage.GetModeStr(76),
              "", SysLanguage.GetModeStr(77), "" }
        };

        /// <summary>
        /// Labels for mouse actions at indexes 0 to 10, where entries 0 and 3 are empty; the index
        /// fields below pick entries 5 through 10.
        /// </summary>
        public static readonly string[] mouseStr = new string[] { "", SysLanguage.GetKeyStr(21), SysLanguage.GetKeyStr(22), "", SysLanguage.GetKeyStr(23), SysLanguage.GetKeyStr(24), SysLanguage.GetKeyStr(25), SysLanguage.GetKeyStr(26), SysLanguage.GetKeyStr(27), SysLanguage.GetKeyStr(28), SysLanguage.GetKeyStr(29) };

        
        /// <summary>
        /// Positions in mouseStr run 5 to 10 across these six fields, and MOUSE_RIGHT_INDEX, 0x0A,
        /// is the array's last index.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 0x05;
        public static byte WHEEL_DOWN_INDEX = 0x06;
        public static byte MOUSE_UP_INDEX = 0x07;
        public static byte MOUSE_DOWN_INDEX = 0x08;
        public static byte MOUSE_LEFT_INDEX = 0x09;
        public static byte MOUSE_RIGHT_INDEX = 0x0A;

        /// <summary>
        /// Media labels indexed [row, column], 2 rows of 8; row 0 is filled in every column, while
        /// row 1 has text only at columns 1 to 3, the same numbers CSM_CTR_t assigns.
        /// </summary>
        public static readonly string[,] mediaStr = new string[,] { { SysLanguage.GetModeStr(32), SysLanguage.GetModeStr(151), SysLanguage.GetModeStr(152), SysLanguage.GetModeStr(153), SysLanguage.GetModeStr(54), SysLanguage.GetModeStr(154), SysLanguage.GetModeStr(53), SysLanguage.GetModeStr(17) },
                                                                    { "", SysLanguage.GetModeStr(144), SysLanguage.GetModeStr(84), SysLanguage.GetModeStr(145), "", "", "", "" } };
        /// <summary>
        /// Fourteen 32-bit values, each with exactly one bit set and no two sharing a bit, so any
        /// set of them can be ORed into one word and each tested back out with a bitwise AND. They
        /// are not in bit order, so a list position does not give the bit number; position 0, for
        /// example, holds bit 30.
        /// </summary>
        public static uint[] ScanValueList = new uint[] { 0x40000000, 0x00000200, 0x80000000, 0x00000100,
                                                           0x00080000, 0x00000020, 0x00000400, 0x00002000,
                                                           0x00000001, 0x00000004, 0x00000010, 0x00040000,
                                                           0x02000000, 0x00000008 };

        /// <summary>
        /// Overrides an already looked-up cell in one case: the low byte of vkCode must be 0x0D and
        /// bits 8–11 must equal exactly 1. For 0x010D both tests pass, so the cell becomes (0x04,
        /// 0x14). For plain 0x0D the second test gives 0, so the caller's pair from VK_TO_INDEX,
        /// (0x03, 0x0D), stays. Higher bits are ignored, so 0x1010D also matches. Do the table
        /// lookup first, since this method writes only on a match.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            if ((vkCode & 0xFF) == 0x0D)
            {
                if((vkCode & 0x0F00) == 0x0100)
                {
                    row = 0x04;
                    col = 0x14;
                }
            }
        }

        /// <summary>
        /// A coordinate of 0xFF means no cell and gives false. Otherwise the row must be at least 1
        /// and the column at most 0x0D. So grid row 0, columns 0x0E–0x14, and the cell
        /// EnterDetected writes, (0x04, 0x14), all fall outside the physical matrix.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            if (appCol == 0xFF || appRow == 0xFF)
                return false;

            if (appRow >= 0x01 && appCol <= 0x0D)
                return true;

            return false;
        }

        /// <summary>
        /// Moves the row down one and leaves the shared column alone. Call it only on a cell
        /// IsPhyKey accepted, whose row of at least 1 keeps the byte from going below zero. For
        /// table cells the result lands in rows 0–4 and columns 0–13, the 5 by 14 grid FullKeyProg
        /// allocates by default. Example: (0x03, 0x05) becomes (0x02, 0x05).
        /// </summary>
        public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
        {
            appRow -= 1;
        }

        /// <summary>
        /// Inverse of AppToPhyIndex: adding one to the row turns (0x02, 0x05) back into (0x03,
        /// 0x05).
        /// </summary>
        public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
        {
            appRow += 1;
        }

    }
}
