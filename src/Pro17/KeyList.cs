namespace RenraDex.Keyboard.Pro17
{
    public class KeyList
    {
        /// <summary>
        /// Lookup from a Windows virtual-key code (the array index, 0x00 to 0xDE) to a {row, col}
        /// grid position in application coordinates. Rows run 0 to 5 and columns 0 to 20, matching
        /// the keyStr grid. An entry of {0xFF, 0xFF} means the key has no position; callers must
        /// check for it before indexing keyStr. A code above 0xDE is out of range and throws.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX =
        {
            {0XFF, 0XFF}, // 0x00
            {0XFF, 0XFF}, // 0x01
            {0XFF, 0XFF}, // 0x02
            {0XFF, 0XFF}, // 0x03
            {0XFF, 0XFF}, // 0x04
            {0XFF, 0XFF}, // 0x05
            {0XFF, 0XFF}, // 0x06
            {0XFF, 0XFF}, // 0x07
            {01, 13}, // 0x08
            {02, 00}, // 0x09
            {0XFF, 0XFF}, // 0x0A
            {0XFF, 0XFF}, // 0x0B
            {0XFF, 0XFF}, // 0x0C
            {03, 13}, // 0x0D
            {0XFF, 0XFF}, // 0x0E
            {0XFF, 0XFF}, // 0x0F
            {0XFF, 0XFF}, // 0x10
            {0XFF, 0XFF}, // 0x11
            {0XFF, 0XFF}, // 0x12
            {00, 16}, // 0x13
            {03, 00}, // 0x14
            {0XFF, 0XFF}, // 0x15
            {0XFF, 0XFF}, // 0x16
            {0XFF, 0XFF}, // 0x17
            {0XFF, 0XFF}, // 0x18
            {0XFF, 0XFF}, // 0x19
            {0XFF, 0XFF}, // 0x1A
            {00, 00}, // 0x1B
            {0XFF, 0XFF}, // 0x1C
            {0XFF, 0XFF}, // 0x1D
            {0XFF, 0XFF}, // 0x1E
            {0XFF, 0XFF}, // 0x1F
            {05, 06}, // VK_SPACE 0x20
            {01, 16}, // VK_PRIOR 0x21 Page Up
            {02, 16}, // VK_NEXT 0x22  Page Down
            {02, 15}, // VK_END 0x23
            {01, 15}, // VK_HOME 0x24
            {05, 14}, // VK_LEFT 0x25
            {04, 15}, // VK_UP 0x26
            {05, 16}, // VK_RIGHT 0x27
            {05, 15}, // VK_DOWN 0x28
            {0XFF, 0XFF}, // 0x29
            {0XFF, 0XFF}, // 0x2A
            {0XFF, 0XFF}, // 0x2B
            {0X00, 14}, // 0x2C  Print Screen
            {0X01, 14}, // 0x2D  Insert
            {0X02, 14}, // 0x2E  Delete
            {0XFF, 0XFF}, // VK_HELP 0x2F
            {01, 10}, // 0x30
            {01, 01}, // 0x31
            {01, 02}, // 0x32
            {01, 03}, // 0x33
            {01, 04}, // 0x34
            {01, 05}, // 0x35
            {01, 06}, // 0x36
            {01, 07}, // 0x37
            {01, 08}, // 0x38
            {01, 09}, // 0x39
            {0XFF, 0XFF}, // 0x3A
            {0XFF, 0XFF}, // 0x3B
            {0XFF, 0XFF}, // 0x3C
            {0XFF, 0XFF}, // 0x3D
            {0XFF, 0XFF}, // 0x3E
            {0XFF, 0XFF}, // 0x3F
            {0XFF, 0XFF}, // 0x40
            {03, 01}, // 0x41
            {04, 06}, // 0x42
            {04, 04}, // 0x43
            {03, 03}, // 0x44
            {02, 03}, // 0x45
            {03, 04}, // 0x46
            {03, 05}, // 0x47
            {03, 06}, // 0x48
            {02, 08}, // 0x49
            {03, 07}, // 0x4A
            {03, 08}, // 0x4B
            {03, 09}, // 0x4C
            {04, 08}, // 0x4D
            {04, 07}, // 0x4E
            {02, 09}, // 0x4F
            {02, 10}, // 0x50
            {02, 01}, // 0x51
            {02, 04}, // 0x52
            {03, 02}, // 0x53
            {02, 05}, // 0x54
            {02, 07}, // 0x55
            {04, 05}, // 0x56
            {02, 02}, // 0x57
            {04, 03}, // 0x58
            {02, 06}, // 0x59
            {04, 02}, // 0x5A
            {05, 01}, // VK_LWIN 0x5B
            {0XFF, 0XFF}, // VK_RWIN 0x5C
            {05, 12}, // 0x5D
            {0XFF, 0XFF}, // 0x5E
            {0XFF, 0XFF}, // 0x5F
            {05, 17}, // VK_NUMPAD0 0x60
            {04, 17}, // VK_NUMPAD1 0x61
            {04, 18}, // VK_NUMPAD2 0x62
            {04, 19}, // VK_NUMPAD3 0x63
            {03, 17}, // VK_NUMPAD4 0x64
            {03, 18}, // VK_NUMPAD5 0x65
            {03, 19}, // VK_NUMPAD6 0x66
            {02, 17}, // VK_NUMPAD7 0x67
            {02, 18}, // VK_NUMPAD8 0x68
            {02, 19}, // VK_NUMPAD9 0x69
            {01, 19}, // 0x6A
            {03, 20}, // 0x6B
            {04, 17}, // 0x6C
            {01, 20}, // 0x6D
            {05, 19}, // 0x6E
            {01, 18}, // 0x6F
            {00, 02}, // VK_F1 0x70
            {00, 03}, // 0x71
            {00, 04}, // 0x72
            {00, 05}, // 0x73
            {00, 06}, // 0x74
            {00, 07}, // 0x75
            {00, 08}, // 0x76
            {00, 09}, // 0x77
            {00, 10}, // 0x78
            {00, 11}, // 0x79
            {00, 12}, // 0x7A
            {00, 13}, // VK_F12 0x7B
            {0XFF, 0XFF}, // 0x7C
            {0XFF, 0XFF}, // 0x7D
            {0XFF, 0XFF}, // 0x7E
            {0XFF, 0XFF}, // 0x7F
            {0XFF, 0XFF}, // VK_F17 0x80
            {0XFF, 0XFF}, // VK_F18 0x81
            {0XFF, 0XFF}, // VK_F19 0x82
            {0XFF, 0XFF}, // VK_F20 0x83
            {0XFF, 0XFF}, // 0x84
            {0XFF, 0XFF}, // 0x85
            {0XFF, 0XFF}, // 0x86
            {0XFF, 0XFF}, // 0x87
            {0XFF, 0XFF}, // 0x88
            {0XFF, 0XFF}, // 0x89
            {0XFF, 0XFF}, // 0x8A
            {0XFF, 0XFF}, // 0x8B
            {0XFF, 0XFF}, // 0x8C
            {0XFF, 0XFF}, // 0x8D
            {0XFF, 0XFF}, // 0x8E
            {0XFF, 0XFF}, // 0x8F
            {0X01, 17}, // VK_NUMLOCK 0x90  Num Lock
            {00, 15}, // VK_SCROLL 0x91  Scroll Lock
            {0XFF, 0XFF}, // 0x92
            {0XFF, 0XFF}, // 0x93
            {0XFF, 0XFF}, // 0x94
            {0XFF, 0XFF}, // 0x95
            {0XFF, 0XFF}, // 0x96
            {0XFF, 0XFF}, // 0x97
            {0XFF, 0XFF}, // 0x98
            {0XFF, 0XFF}, // 0x99
            {0XFF, 0XFF}, // 0x9A
            {0XFF, 0XFF}, // 0x9B
            {0XFF, 0XFF}, // 0x9C
            {0XFF, 0XFF}, // 0x9D
            {0XFF, 0XFF}, // 0x9E
            {0XFF, 0XFF}, // 0x9F
            {04, 00}, // VK_LSHIFT 0xA0
            {04, 13}, // VK_RSHIFT 0xA1
            {05, 00}, // VK_LCONTROL 0xA2
            {05, 13}, // VK_RCONTROL 0xA3
            {05, 02}, // VK_LMENU 0xA4
            {05, 10}, // VK_RMENU 0XA5
            {0XFF, 0XFF}, // VK_BROWSER_BACK 0xA6
            {0XFF, 0XFF}, // VK_BROWSER_FORWARD 0xA7
            {0XFF, 0XFF}, // VK_BROWSER_REFRESH 0xA8
            {0XFF, 0XFF}, // VK_BROWSER_STOP 0xA9
            {0XFF, 0XFF}, // VK_BROWSER_SEARCH 0xAA
            {0XFF, 0XFF}, // VK_BROWSER_FAVORITES 0xAB
            {0XFF, 0XFF}, // VK_BROWSER_HOME 0xAC
            {0XFF, 0XFF}, // 0xAD
            {0XFF, 0XFF}, // 0xAE
            {0XFF, 0XFF}, // 0xAF
            {0XFF, 0XFF}, // 0xB0
            {0XFF, 0XFF}, // 0xB1
            {0XFF, 0XFF}, // 0xB2
            {0XFF, 0XFF}, // 0xB3
            {0XFF, 0XFF}, // 0xB4
            {0XFF, 0XFF}, // 0xB5
            {0XFF, 0XFF}, // 0xB6
            {0XFF, 0XFF}, // 0xB7
            {0XFF, 0XFF}, // 0xB8
            {0XFF, 0XFF}, // 0xB9
            {03, 10}, // 0xBA  VK_OEM_1 (';:' for US)
            {01, 12}, // 0xBB
            {04, 09}, // 0xBC
            {01, 11}, // 0xBD  '-' on main keyboard
            {04, 10}, // 0xBE
            {04, 11}, // 0xBF
            {01, 00}, // 0xC0
            {0XFF, 0XFF}, // 0xC1
            {0XFF, 0XFF}, // 0xC2
            {0XFF, 0XFF}, // 0xC3
            {0XFF, 0XFF}, // 0xC4
            {0XFF, 0XFF}, // 0xC5
            {0XFF, 0XFF}, // 0xC6
            {0XFF, 0XFF}, // 0xC7
            {0XFF, 0XFF}, // 0xC8
            {0XFF, 0XFF}, // 0xC9
            {0XFF, 0XFF}, // 0xCA
            {0XFF, 0XFF}, // 0xCB
            {0XFF, 0XFF}, // 0xCC
            {0XFF, 0XFF}, // 0xCD
            {0XFF, 0XFF}, // 0xCE
            {0XFF, 0XFF}, // 0xCF
            {0XFF, 0XFF}, // 0xD0
            {0XFF, 0XFF}, // 0xD1
            {0XFF, 0XFF}, // 0xD2
            {0XFF, 0XFF}, // 0xD3
            {0XFF, 0XFF}, // 0xD4
            {0XFF, 0XFF}, // 0xD5
            {0XFF, 0XFF}, // 0xD6
            {0XFF, 0XFF}, // 0xD7
            {0XFF, 0XFF}, // 0xD8
            {0XFF, 0XFF}, // 0xD9
            {0XFF, 0XFF}, // 0xDA
            {02, 11}, // 0xDB
            {02, 13}, // 0xDC
            {02, 12}, // 0xDD
            {03, 11}  // 0xDE
        };
        /// <summary>
        /// Display names indexed [row, col] with the same coordinates as VK_TO_INDEX, 6 rows by 21
        /// columns. An empty string marks a grid cell with no key, so a lookup there yields an
        /// empty name rather than an error.
        /// </summary>
        public static readonly string[,] keyStr =
        {
            { StringPool.Get(19046), "", StringPool.Get(19056), StringPool.Get(19064), StringPool.Get(19072), StringPool.Get(19080), StringPool.Get(19088), StringPool.Get(19096), StringPool.Get(19104), StringPool.Get(19112), StringPool.Get(19120), StringPool.Get(19128), StringPool.Get(19138), StringPool.Get(19148), StringPool.Get(35368), StringPool.Get(50566), StringPool.Get(35378), StringPool.Get(19046), StringPool.Get(19338), StringPool.Get(90562), StringPool.Get(19264) },
            { StringPool.Get(19216), StringPool.Get(19222), StringPool.Get(1086), StringPool.Get(19228), StringPool.Get(4806), StringPool.Get(6026), StringPool.Get(19234), StringPool.Get(19240), StringPool.Get(19246), StringPool.Get(19252), StringPool.Get(4800), StringPool.Get(3516), StringPool.Get(19258), StringPool.Get(19264), StringPool.Get(50584), StringPool.Get(19630), StringPool.Get(50600), StringPool.Get(19276), StringPool.Get(19286), StringPool.Get(19300), StringPool.Get(19314) },
            { StringPool.Get(19338), StringPool.Get(19348), StringPool.Get(19354), StringPool.Get(19360), StringPool.Get(19366), StringPool.Get(19372), StringPool.Get(19378), StringPool.Get(19384), StringPool.Get(19390), StringPool.Get(19396), StringPool.Get(19402), StringPool.Get(19408), StringPool.Get(19414), StringPool.Get(19420), StringPool.Get(19158), StringPool.Get(19790), StringPool.Get(50616), StringPool.Get(19426), StringPool.Get(19440), StringPool.Get(19454), "" },
            { StringPool.Get(19496), StringPool.Get(19508), StringPool.Get(19514), StringPool.Get(19520), StringPool.Get(19526), StringPool.Get(19532), StringPool.Get(19538), StringPool.Get(19544), StringPool.Get(19550), StringPool.Get(19556), StringPool.Get(19562), StringPool.Get(19568), "", StringPool.Get(19574), "", "", "", StringPool.Get(19588), StringPool.Get(19602), StringPool.Get(19616), StringPool.Get(19468) },
            { StringPool.Get(19642), "", StringPool.Get(19660), StringPool.Get(19666), StringPool.Get(19672), StringPool.Get(19678), StringPool.Get(19684), StringPool.Get(19690), StringPool.Get(19696), StringPool.Get(19702), StringPool.Get(17728), StringPool.Get(19708), "", StringPool.Get(19714), "", StringPool.Get(19732), "", StringPool.Get(19738), StringPool.Get(19752), StringPool.Get(19766), "" },
            { StringPool.Get(19800), StringPool.Get(19816), StringPool.Get(19830), "", "", "", StringPool.Get(19844), "", "", "", StringPool.Get(19858), StringPool.Get(90570), StringPool.Get(19942), StringPool.Get(25164), StringPool.Get(19896), StringPool.Get(19902), StringPool.Get(19908), StringPool.Get(19914), "", StringPool.Get(19928), StringPool.Get(19780) }
        };
        /// <summary>
        /// Mouse action names indexed by the mouseButton value of a step. Entries 0 and 3 are
        /// empty. Indexes 5 to 10 line up with the WHEEL_ and MOUSE_ index fields below.
        /// </summary>
        public static readonly string[] mouseStr =
        {
            "",
            StringPool.Get(19954),
            StringPool.Get(19968),
            "",
            StringPool.Get(19982),
            StringPool.Get(19996),
            StringPool.Get(20016),
            StringPool.Get(20040),
            StringPool.Get(20060),
            StringPool.Get(20084),
            StringPool.Get(20108)
        };
        /// <summary>
        /// These are static fields, not constants, so assigning to them changes the meaning of
        /// mouseStr lookups everywhere.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;

        /// <summary>
        /// Remaps Enter when bit 0x100 of vkCode is set alongside low byte 0x0D. For example 0x10D
        /// moves the key to row 5, col 20, and 0x00D leaves row and col untouched. Any other code
        /// is ignored.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            if ((vkCode & 0xFF) == 0x0D)
                if ((vkCode & 0xF00) == 0x100)
                {
                    row = 5;
                    col = 20;
                }
        }

        /// <summary>
        /// A key counts as physical only when appCol is 17 or more, which is the block that
        /// AppToPhyIndex shifts down to columns 0 to 3. A 0xFF in either coordinate marks an
        /// unmapped key and returns false.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            if (appCol == 0XFF || appRow == 0XFF)
                return false;
            if (appCol < 17)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Converts application coordinates to physical ones in place. For example app (2, 18)
        /// becomes phy (1, 1). Columns below 17 keep their value.
        /// </summary>
        public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
        {
            // byte arithmetic wraps, so an appRow of 0 becomes 255 instead of going negative.
            appRow -= 1;

            // appRow is a byte, so this test is never true and the message box never shows.
            if (appRow < 0)
            {
                System.Windows.Forms.MessageBox.Show(StringPool.Get(95704));
            }

            if (appCol >= 17)
            {
                appCol -= 17;
            }
        }

        /// <summary>
        /// The inverse of AppToPhyIndex. For example phy (1, 1) becomes app (2, 18). It only shifts
        /// columns 0 to 3, so a column of 4 or more keeps its value.
        /// </summary>
        public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
        {
            appRow += 1;

            if (appCol <= 3)
            {
                appCol += 17;
            }
        }

    }
}
