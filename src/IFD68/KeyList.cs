using System.Windows.Input;

namespace RenraDex.Keyboard.IFD68
{
    /// <summary>
    /// Static lookup data for the 61-key board. keyStr gives display names by [row, col]. mouseStr
    /// gives mouse action names by button index. VK_TO_INDEX maps a Windows virtual-key code to a
    /// {row, col} pair. A code indexes its own row in VK_TO_INDEX, so entry 0x41 (A) is {3, 1}. A
    /// pair of 0xFF, 0xFF means the code has no position on this board. The table stops at 0xDE,
    /// giving 223 entries. Callers must check that a code is below VK_TO_INDEX.GetLength(0) before
    /// indexing, or the lookup throws IndexOutOfRangeException.
    /// </summary>
    public class KeyList
    {
        /// <summary>
        /// Key names by [row, col]: 6 rows of 21 columns, so valid indexes are row 0..5 and col
        /// 0..20. ProgStep.Name reads this with a step's stored keyRow and keyCol, so any stored
        /// pair must stay inside these bounds. An empty string means no name at that position. Row
        /// 5 is entirely empty. Adding or removing a column in one row breaks compilation, because
        /// a rectangular array needs every row to be the same length.
        /// </summary>
        public static readonly string[,] keyStr = {
                                                    {"SHIFT+DELETE",    "",               "F9",     "F3",         "F10",  "F4",     "F11",        "F5",  "F12",       "F6",        "INSERT",       "F7",       "F2",         "F8",           "F1",           "CUT",      "UMUTE",   "",       "",         "",     ""},
                                                    {"ESC",             "VOLUME-",       "Q",      "W",          "E",    "R",      "T",          "Y",  "U",         "I",         "O",             "P",       "~`",          "BACKSPACE",    "MUTE",         "COPY",     "LAMUTE",   "",       "",         "",     ""},
                                                    {"CTRL LEFT",       "VOLUME+",       "SHIFT LEFT","A",        "D",    "S",      "F",          "G",   "H",         "J",         "K",             "L",       ":;",          "TIFH",         "ENTER",        "PASTE",    "ENTER",    "",       "",         "",     ""},
                                                    {"[{",              "ALT LEFT",     "HIDE KEY",  "Z",        "C",    "X",      "V",          "B",  "N",         "M",         "<,",             ">.",       "",          "}]",          "ENTER",        "OPEN",     "ENTER",  "",       "",         "",     ""},
                                                    {"CTRL RIGHT",      "",  "WINDOW",      "ALT RIGHT", "LEFT",  "UP",    "RIGHT",      "DOWN",   "WHEEL UP",     "WHEEL DOWN", "MOUSE LEFT",     "MIDDLE",  "",  "",             "",  "DIMMER",   "",    "",         "",     "",     ""},
                                                    {"",                "",             "",            "",          "",      "",      "",           "",       "",             "",           "",               "",        "",             "",             "",             "",         "",             "",         "",     "",     ""}
                                                };

        /// <summary>
        /// Mouse action names by button index, 11 entries (0..10). ProgStep.Name indexes this with
        /// mouseButton when a step's type is 1, so a stored button above 10 throws. The index
        /// constants below, 5 through 10, all fall inside this range. Empty entries mean that index
        /// has no name here.
        /// </summary>
        public static readonly string[] mouseStr = { "", "MOUSE LEFT", "MOUSE RIGHT", "", "MOUSE BACK", "MOUSE FORWARD", "", "", "", "", "" };

        /// <summary>
        /// These indexes are public static fields, not const or readonly, so any code can reassign
        /// them at run time. Each value must stay below mouseStr.Length (11) to be usable as an
        /// index into mouseStr.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;

        #region 虚拟键码转换为物理键
        /// <summary>
        /// 虚拟键与物理键对应关系
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,]{
                      {0xFF,0xFF} ,                                             //0x00
                      {0xFF,0xFF} ,                                             // VK_LBUTTON 01
                      {0xFF,0xFF} ,                                             // VK_RBUTTON 02
                      {0xFF,0xFF} ,                                             // VK_CANCEL 03
                      {0xFF,0xFF} ,                                             // VK_MBUTTON 04
                      {0xFF,0xFF} ,                                             // VK_XBUTTON1 05
                      {0xFF,0xFF} ,                                             // VK_XBUTTON2 06
                      {0xFF,0xFF} ,                                             //0x07
                      {0x01,13} ,                                               // VK_BACK 08  BackSpace
                      {0x02,0} ,                                                // VK_TAB 09  Tab
                      {0xFF,0xFF} ,                                             //0x0A
                      {0xFF,0xFF} ,                                             //0x0B
                      {0xFF,0xFF} ,                                             // VK_CLEAR 0C
                      {0x03,13} ,                                               // VK_RETURN 0D  Enter
                      {0xFF,0xFF} ,                                             //0x0E
                      {0xFF,0xFF} ,                                             //0x0F
                      {0xFF,0xFF} ,                                             // VK_SHIFT 10  Shift
                      {0xFF,0xFF} ,                                             // VK_CONTROL 11  Ctrl
                      {0xFF,0xFF} ,                                             // VK_MENU 12  Alt
                      {0x00,16} ,                                               // VK_PAUSE 13  Break
                      {0x03,0} ,                                                // VK_CAPITAL 14  CapsLock
                      {0xFF,0xFF} ,                                             // VK_KANA 15
                      {0xFF,0xFF} ,                                             //0x16
                      {0xFF,0xFF} ,                                             // VK_JUNJA 17
                      {0xFF,0xFF} ,                                             // VK_FINAL 18
                      {0xFF,0xFF} ,                                             // VK_HANJA 19
                      {0xFF,0xFF} ,                                             //0x1A
                      {0x01,0} ,                                                // VK_ESCAPE 1B  Esc
                      {0xFF,0xFF} ,                                             // VK_CONVERT 1C
                      {0xFF,0xFF} ,                                             // VK_NONCONVERT 1D
                      {0xFF,0xFF} ,                                             // VK_ACCEPT 1E
                      {0xFF,0xFF} ,                                             // VK_MODECHANGE 1F
                      {0x05,6} ,                                                // VK_SPACE 20
                      {0x01,16} ,                                               // VK_PRIOR 21  PageUp
                      {0x02,16} ,                                               // VK_NEXT 22  PageDown
                      {0x02,15} ,                                               // VK_END 23  End
                      {0x01,15} ,                                               // VK_HOME 24  Home
                      {0x05,14} ,                                               // VK_LEFT 25  ←
                      {0x04,15} ,                                               // VK_UP 26  ↑
                      {0x05,16} ,                                               // VK_RIGHT 27  →
                      {0x05,15} ,                                               // VK_DOWN 28  ↓
                      {0xFF,0xFF} ,                                             // VK_SELECT 29
                      {0xFF,0xFF} ,                                             // VK_PRINT 2A
                      {0xFF,0xFF} ,                                             // VK_EXECUTE 2B
                      {0x00,14} ,                                               // VK_SNAPSHOT 2C  PrintScreen
                      {0x01,14} ,                                               // VK_INSERT 2D  Insert
                      {0x02,14} ,                                               // VK_DELETE 2E  Delete
                      {0xFF,0xFF} ,                                             // VK_HELP 2F
                      {0x01,10} ,                                               //0 0
                      {0x01,1} ,                                                //1 1
                      {0x01,2} ,                                                //2 2
                      {0x01,3} ,                                                //3 3
                      {0x01,4} ,                                                //4 4
                      {0x01,5} ,                                                //5 5
                      {0x01,6} ,                                                //6 6
                      {0x01,7} ,                                                //7 7
                      {0x01,8} ,                                                //8 8
                      {0x01,9} ,                                                //9 9
                      {0xFF,0xFF} ,                                             //0x3A
                      {0xFF,0xFF} ,                                             //0x3B
                      {0xFF,0xFF} ,                                             //0x3C
                      {0xFF,0xFF} ,                                             //0x3D
                      {0xFF,0xFF} ,                                             //0x3E
                      {0xFF,0xFF} ,                                             //0x3F
                      {0xFF,0xFF} ,                                             //0x40
                      {0x03,1} ,                                                //VK_A 41    A
                      {0x04,6} ,                                                //VK_B 42    B
                      {0x04,4} ,                                                //VK_C 43    C
                      {0x03,3} ,                                                //VK_D 44    D
                      {0x02,3} ,                                                //VK_E 45    E
                      {0x03,4} ,                                                //VK_F 46    F
                      {0x03,5} ,                                                //VK_G 47    G
                      {0x03,6} ,                                                //VK_H 48    H
                      {0x02,8} ,                                                //VK_I 49    I
                      {0x03,7} ,                                                //VK_J 4A    J
                      {0x03,8} ,                                                //VK_K 4B    K
                      {0x03,9} ,                                                //VK_L 4C    L
                      {0x04,8} ,                                                //VK_M 4D    M
                      {0x04,7} ,                                                //VK_N 4E    N
                      {0x02,9} ,                                                //VK_O 4F    O
                      {0x02,10} ,                                               //VK_P 50    P
                      {0x02,1} ,                                                //VK_Q 51    Q
                      {0x02,4} ,                                                //VK_R 52    R
                      {0x03,2} ,                                                //VK_S 53    S
                      {0x02,5} ,                                                //VK_T 54    T
                      {0x02,7} ,                                                //VK_U 55    U
                      {0x04,5} ,                                                //VK_V 56    V
                      {0x02,2} ,                                                //VK_W 57    W
                      {0x04,3} ,                                                //VK_X 58    X
                      {0x02,6} ,                                                //VK_Y 59    Y
                      {0x04,2} ,                                                //VK_Z 5A    Z
                      {0x05,1} ,                                                // VK_LWIN 5B
                      {0xFF,0xFF} ,                                             // VK_RWIN 5C
                      {0x05,12} ,                                               // VK_APPS 5D
                      {0xFF,0xFF} ,                                             //0x5E
                      {0xFF,0xFF} ,                                             // VK_SLEEP 5F
                      {0x05,17} ,                                               // VK_NUMPAD0 60
                      {0x04,17} ,                                               // VK_NUMPAD1 61
                      {0x04,18} ,                                               // VK_NUMPAD2 62
                      {0x04,19} ,                                               // VK_NUMPAD3 63
                      {0x03,17} ,                                               // VK_NUMPAD4 64
                      {0x03,18} ,                                               // VK_NUMPAD5 65
                      {0x03,19} ,                                               // VK_NUMPAD6 66
                      {0x02,17} ,                                               // VK_NUMPAD7 67
                      {0x02,18} ,                                               // VK_NUMPAD8 68
                      {0x02,19} ,                                               // VK_NUMPAD9 69
                      {0x01,19} ,                                               // VK_MULTIPLY 6A
                      {0x02,20} ,                                               // VK_ADD 6B
                      {0x04,17} ,                                               // VK_SEPARATOR 6C
                      {0x01,20} ,                                               // VK_SUBTRACT 6D
                      {0x05,19} ,                                               // VK_DECIMAL 6E
                      {0x01,18} ,                                               // VK_DIVIDE 6F
                      {0x00,2} ,                                                //VK_F1
                      {0x00,3} ,                                                //VK_F2
                      {0x00,4} ,                                                //VK_F3
                      {0x00,5} ,                                                //VK_F4
                      {0x00,6} ,                                                //VK_F5
                      {0x00,7} ,                                                //VK_F6
                      {0x00,8} ,                                                //VK_F7
                      {0x00,9} ,                                                //VK_F8
                      {0x00,10} ,                                               //VK_F9
                      {0x00,11} ,                                               //VK_F10
                      {0x00,12} ,                                               // VK_F11
                      {0x00,13} ,                                               // VK_F12
                      {0xFF,0xFF} ,                                             //VK_F13
                      {0xFF,0xFF} ,                                             //VK_F14
                      {0xFF,0xFF} ,                                             //VK_F15
                      {0xFF,0xFF} ,                                             //VK_F16
                      {0xFF,0xFF} ,                                             //VK_F17
                      {0xFF,0xFF} ,                                             //VK_F18
                      {0xFF,0xFF} ,                                             //VK_F19
                      {0xFF,0xFF} ,                                             //VK_F20
                      {0xFF,0xFF} ,                                             //VK_F21
                      {0xFF,0xFF} ,                                             //VK_F22
                      {0xFF,0xFF} ,                                             //VK_F23
                      {0xFF,0xFF} ,                                             //VK_F24
                      {0xFF,0xFF} ,                                             //0x88
                      {0xFF,0xFF} ,                                             //0x89
                      {0xFF,0xFF} ,                                             //0x8A
                      {0xFF,0xFF} ,                                             //0x8B
                      {0xFF,0xFF} ,                                             //0x8C
                      {0xFF,0xFF} ,                                             //0x8D
                      {0xFF,0xFF} ,                                             //0x8E
                      {0xFF,0xFF} ,                                             //0x8F
                      {0x01,17} ,                                               // VK_NUMLOCK 90
                      {0x00,15} ,                                               // VK_SCROLL 91
                      {0xFF,0xFF} ,                                             //0x92
                      {0xFF,0xFF} ,                                             //0x93
                      {0xFF,0xFF} ,                                             //0x94
                      {0xFF,0xFF} ,                                             //0x95
                      {0xFF,0xFF} ,                                             //0x96
                      {0xFF,0xFF} ,                                             //0x97
                      {0xFF,0xFF} ,                                             //0x98
                      {0xFF,0xFF} ,                                             //0x99
                      {0xFF,0xFF} ,                                             //0x9A
                      {0xFF,0xFF} ,                                             //0x9B
                      {0xFF,0xFF} ,                                             //0x9C
                      {0xFF,0xFF} ,                                             //0x9D
                      {0xFF,0xFF} ,                                             //0x9E
                      {0xFF,0xFF} ,                                             //0x9F
                      {0x04,0} ,                                                // VK_LSHIFT A0    LShift
                      {0x04,13} ,                                               // VK_RSHIFT A1    RShift
                      {0x05,0} ,                                                //VK_LCONTROL A2      LControl
                      {0x05,13} ,                                               //VK_RCONTROL A3      RControl
                      {0x05,2} ,                                                //VK_LMENU A4      LMenu
                      {0x05,10} ,                                               //VK_RMENU A5     RMenu
                      {0xFF,0xFF} ,                                             //0xA6
                      {0xFF,0xFF} ,                                             //0xA7
                      {0xFF,0xFF} ,                                             //0xA8
                      {0xFF,0xFF} ,                                             //0xA9
                      {0xFF,0xFF} ,                                             //0xAA
                      {0xFF,0xFF} ,                                             //0xAB
                      {0xFF,0xFF} ,                                             //0xAC
                      {0xFF,0xFF} ,                                             //0xAD
                      {0xFF,0xFF} ,                                             //0xAE
                      {0xFF,0xFF} ,                                             //0xAF
                      {0xFF,0xFF} ,                                             //0xB0
                      {0xFF,0xFF} ,                                             //0xB1
                      {0xFF,0xFF} ,                                             //0xB2
                      {0xFF,0xFF} ,                                             //0xB3
                      {0xFF,0xFF} ,                                             //0xB4
                      {0xFF,0xFF} ,                                             //0xB5
                      {0xFF,0xFF} ,                                             //0xB6
                      {0xFF,0xFF} ,                                             //0xB7
                      {0xFF,0xFF} ,                                             //0xB8
                      {0xFF,0xFF} ,                                             //0xB9
                      {0x03,10} ,                                               // VK_OEM_1 BA    ;
                      {0x01,12} ,                                               // VK_OEM_PLUS BB    =
                      {0x04,9} ,                                                // VK_OEM_COMMA BC    ,
                      {0x01,11} ,                                               // VK_OEM_MINUS BD     -
                      {0x04,10} ,                                               // VK_OEM_PERIOD BE    .
                      {0x04,11} ,                                               // VK_OEM_2 BF    /
                      {0x00,0} ,                                                // VK_OEM_3 C0    `
                      {0xFF,0xFF} ,                                             //0x00C1
                      {0xFF,0xFF} ,                                             //0x00C2
                      {0xFF,0xFF} ,                                             //0x00C3
                      {0xFF,0xFF} ,                                             //0x00C4
                      {0xFF,0xFF} ,                                             //0x00C5
                      {0xFF,0xFF} ,                                             //0x00C6
                      {0xFF,0xFF} ,                                             //0x00C7
                      {0xFF,0xFF} ,                                             //0x00C8
                      {0xFF,0xFF} ,                                             //0x00C9
                      {0xFF,0xFF} ,                                             //0x00CA
                      {0xFF,0xFF} ,                                             //0x00CB
                      {0xFF,0xFF} ,                                             //0x00CC
                      {0xFF,0xFF} ,                                             //0x00CD
                      {0xFF,0xFF} ,                                             //0x00CE
                      {0xFF,0xFF} ,                                             //0x00CF
                      {0xFF,0xFF} ,                                             //0x00D0
                      {0xFF,0xFF} ,                                             //0x00D1
                      {0xFF,0xFF} ,                                             //0x00D2
                      {0xFF,0xFF} ,                                             //0x00D3
                      {0xFF,0xFF} ,                                             //0x00D4
                      {0xFF,0xFF} ,                                             //0x00D5
                      {0xFF,0xFF} ,                                             //0x00D6
                      {0xFF,0xFF} ,                                             //0x00D7
                      {0xFF,0xFF} ,                                             //0x00D8
                      {0xFF,0xFF} ,                                             //0x00D9
                      {0xFF,0xFF} ,                                             //0x00DA
                      {0x02,11} ,                                               // VK_OEM_4 DB    [{
                      {0x02,13} ,                                               // VK_OEM_5 DC    \|
                      {0x02,12} ,                                               // VK_OEM_6 DD    ]}
                      {0x03,11} ,                                               // VK_OEM_7 DE    '"
                  };

        #endregion

        /// <summary>
        /// Redirects an Enter press whose vkCode carries 0x100 in bits 8 to 11. Only the low byte
        /// and that nibble are tested. For example, vkCode 0x10D gives row 4, col 20. vkCode 0x0D,
        /// or 0x20D, leaves row and col exactly as the caller passed them. So the caller must first
        /// fill them, for example from VK_TO_INDEX[0x0D, *], which is {3, 13}.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            // The low byte selects Enter (0x0D). The 0xF00 mask requires that nibble to be exactly
            // 1, so other high bits in that range do not match.
            if ((vkCode & 0xFF) == 0x0D && (vkCode & 0xF00) == 0x100)
            {
                row = 4;
                col = 20;
            }
        }

        /// <summary>
        /// True only for positions with row at least 1 and column at most 13. Unmapped codes, which
        /// carry 0xFF, return false before the range test. For example: (0, 5) gives false, (2, 13)
        /// gives true, (3, 14) gives false, and (0xFF, 3) gives false. There is no upper bound on
        /// row, so (9, 2) also returns true.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            if (appCol == 0xFF || appRow == 0xFF)
                return false;
            return appRow >= 1 && appCol <= 13;
        }
    }
}
