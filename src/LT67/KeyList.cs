using System;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// LT67's key table. The app grid is the 6 x 21 grid of the key-programming pages (pkb[6, 21]),
    /// laid out as LT64's, its sibling of the same generation; the physical matrix is 5 x 15 (rows 1
    /// to 5 and columns 0 to 14 of the app grid), the size UpdateAllStep, MixEnter and MixTop walk.
    /// </summary>
    public class KeyList
    {
        public const byte INVALID_VALUE = 0xFF;

        /// <summary>
        /// Indexed by Windows virtual-key code from 0x00 to 0xDE; each entry is {row, col} in the
        /// keyStr grid, and {255, 255} means no key on this board.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,]
        {
            { 255, 255 },//0空白
            { 255, 255 },//1 鼠标左键
            { 255, 255 },//2 鼠标
            { 255, 255 },//3 鼠标
            { 255, 255 },//4 鼠标
            { 255, 255 },//5 鼠标
            { 255, 255 },//6 鼠标按键
            { 255, 255 },//7空白
            { 1, 13 },  //8 Back
            { 2, 0 },  //9 tab
            { 255, 255 },//a空白
            { 255, 255 },//b空白
            { 255, 255 },//c空白
            { 3, 13 },  //d Enter
            { 255, 255 },//e空白
            { 255, 255 },//f空白
            { 255, 255 },//10 Shift
            { 255, 255 },//11 Ctrl
            { 255, 255 },//12 Alt
            { 0, 16 }, //13 Pause
            { 3, 0 },  //14 Caps Lock
            { 255, 255 },//15空白
            { 255, 255 },//16空白
            { 255, 255 },//17空白
            { 255, 255 },//18空白
            { 255, 255 },//19空白
            { 255, 255 },//1a空白
            { 1, 0 },  //1b Esc
            { 255, 255 },//1c空白
            { 255, 255 },//1d空白
            { 255, 255 },//1e空白
            { 255, 255 },//1f空白

            { 5, 5 }, //20 Space
            { 1, 16 },//21 Page Up
            { 2, 16 },//22 Page Down
            { 2, 15 },  //23 End
            { 1, 15 },  //24 Home
            { 5, 11 },//25 Left
            { 4, 12 },//26 Up
            { 5, 13 },//27 Right
            { 5, 12 },//28 Down
            { 255, 255 },//29空白
            { 255, 255 },//2a空白
            { 255, 255 },//2b空白
            { 0, 14 }, //2c Print Screen
            { 1, 14 },//2d Insert
            { 4, 13 }, //2e Delete
            { 255, 255 },//2f空白


            //ASCII一致
            { 1, 10 },  //30 0
            { 1, 1 },    //31 1
            { 1, 2 },    //32 2
            { 1, 3 },    //33 3
            { 1, 4 },    //34 4
            { 1, 5 },    //35 5
            { 1, 6 },    //36 6
            { 1, 7 },    //37 7
            { 1, 8 },    //38 8
            { 1, 9 },    //39 9
            { 255, 255 },//3a空白
            { 255, 255 },//3b空白
            { 255, 255 },//3c空白
            { 255, 255 },//3d空白
            { 255, 255 },//3e空白
            { 255, 255 },//3f空白

            { 255, 255 },//40空白
            { 3, 1 },  //41 A
            { 4, 5 },  //42 B
            { 4, 3 },  //43 C
            { 3, 3 },  //44 D
            { 2, 3 },  //45 E
            { 3, 4 },  //46 F
            { 3, 5 },  //47 G
            { 3, 6 },  //48 H
            { 2, 8 },  //49 I
            { 3, 7 },  //4a J
            { 3, 8 },  //4b K
            { 3, 9 },  //4c L
            { 4, 7 },  //4d M
            { 4, 6 },  //4e N
            { 2, 9 },  //4f O

            { 2, 10 }, //50 P
            { 2, 1 },  //51 Q
            { 2, 4 },  //52 R
            { 3, 2 },  //53 S
            { 2, 5 },  //54 T
            { 2, 7 },  //55 U
            { 4, 4 },  //56 V
            { 2, 2 },  //57 W
            { 4, 2 },  //58 X
            { 2, 6 },  //59 Y
            { 4, 1 },  //5a Z
            { 5, 1 },    //5b Windows Key
            { 255, 255 },//5c空白
            { 255, 255 },//5d空白
            { 255, 255 },//5e空白
            { 255, 255 },//5f空白

            { 5, 17 }, //60 numpad 0
            { 4, 17 }, //61 numpad 1
            { 4, 18 }, //62 numpad 2
            { 4, 19 }, //63 numpad 3
            { 3, 17 }, //64 numpad 4
            { 3, 18 }, //65 numpad 5
            { 3, 19 }, //66 numpad 6
            { 2, 17 }, //67 numpad 7
            { 2, 18 }, //68 numpad 8
            { 2, 19 }, //69 numpad 9
            { 1, 19 }, //6a numpad *
            { 2, 20 }, //6b numpad +
            { 4, 20 }, //6c numpad separator
            { 1, 20 }, //6d numpad -
            { 5, 19 }, //6e numpad .
            { 1, 18 }, //6f numpad /

            { 0, 2 },  //70 F1
            { 0, 3 },  //71 F2
            { 0, 4 },  //72 F3
            { 0, 5 },  //73 F4
            { 0, 6 },  //74 F5
            { 0, 7 },  //75 F6
            { 0, 8 },  //76 F7
            { 0, 9 },  //77 F8
            { 0, 10 }, //78 F9
            { 0, 11 }, //79 F10
            { 0, 12 }, //7a F11
            { 0, 13 }, //7b F12
            { 255, 255 },//7c空白
            { 255, 255 },//7d空白
            { 255, 255 },//7e空白
            { 255, 255 },//7f空白

            { 255, 255 },//80空白
            { 255, 255 },//81空白
            { 255, 255 },//82空白
            { 255, 255 },//83空白
            { 255, 255 },//84空白
            { 255, 255 },//85空白
            { 255, 255 },//86空白
            { 255, 255 },//87空白
            { 255, 255 },//88空白
            { 255, 255 },//89空白
            { 255, 255 },//8a空白
            { 255, 255 },//8b空白
            { 255, 255 },//8c空白
            { 255, 255 },//8d空白
            { 255, 255 },//8e空白
            { 255, 255 },//8f空白

            { 1, 17 }, //90 numlock
            { 0, 15 }, //91 scroll lock
            { 255, 255 },//92空白
            { 255, 255 },//93空白
            { 255, 255 },//94空白
            { 255, 255 },//95空白
            { 255, 255 },//96空白
            { 255, 255 },//97空白
            { 255, 255 },//98空白
            { 255, 255 },//99空白
            { 255, 255 },//9a空白
            { 255, 255 },//9b空白
            { 255, 255 },//9c空白
            { 255, 255 },//9d空白
            { 255, 255 },//9e空白
            { 255, 255 },//9f空白

            { 4, 0 }, //a0 左shift
            { 4, 11 }, //a1 右スシイフト
            { 5, 0 }, //a2 左 ctrl
            { 255, 255 },//a3空白
            { 5, 2 }, //a4 左 alt
            { 5, 9 }, //a5 右 alt
            { 255, 255 },//a6空白
            { 255, 255 },//a7空白
            { 255, 255 },//a8空白
            { 255, 255 },//a9空白
            { 255, 255 },//aa空白
            { 255, 255 },//ab空白
            { 255, 255 },//ac空白
            { 255, 255 },//ad空白
            { 255, 255 },//ae空白
            { 255, 255 },//af空白

            { 255, 255 },//b0空白
            { 255, 255 },//b1空白
            { 255, 255 },//b2空白
            { 255, 255 },//b3空白
            { 255, 255 },//b4空白
            { 255, 255 },//b5空白
            { 255, 255 },//b6空白
            { 255, 255 },//b7空白

            { 255, 255 },//b8空白
            { 255, 255 },//b9空白
            { 3, 10 }, //ba ; :
            { 1, 12 }, //bb =
            { 4, 8 }, //bc , <
            { 1, 11 }, //bd -
            { 4, 9 }, //be . >
            { 4, 10 }, //bf / ?

            { 0, 0 }, //c0 ` ~
            { 255, 255 },//c1空白
            { 255, 255 },//c2空白
            { 255, 255 },//c3空白
            { 255, 255 },//c4空白
            { 255, 255 },//c5空白
            { 255, 255 },//c6空白
            { 255, 255 },//c7空白
            { 255, 255 },//c8空白
            { 255, 255 },//c9空白
            { 255, 255 },//ca空白
            { 255, 255 },//cb空白
            { 255, 255 },//cc空白
            { 255, 255 },//cd空白
            { 255, 255 },//ce空白
            { 255, 255 },//cf空白

            { 255, 255 },//d0空白
            { 255, 255 },//d1空白
            { 255, 255 },//d2空白
            { 255, 255 },//d3空白
            { 255, 255 },//d4空白
            { 255, 255 },//d5空白
            { 255, 255 },//d6空白
            { 255, 255 },//d7空白
            { 255, 255 },//d8空白
            { 255, 255 },//d9空白
            { 255, 255 },//da空白
            { 2, 11 }, //db [ {
            { 2, 13 }, //dc \ |
            { 2, 12 }, //dd ] }
            { 3, 11 }, //de ' "
        };

        /// <summary>
        /// Enter and numpad Enter share virtual-key code 13; bit 0x100 of vkCode marks the numpad
        /// one, at row 4, col 20 of keyStr.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            if ((vkCode & 0xFF) == 13 && (vkCode & 0xF00) == 0x100)
            {
                row = 4;
                col = 20;
            }
        }

        public static readonly string[,] keyStr = new string[,] {
            {   "esc",      "",         "F1",       "F2",       "F3",       "F4",       "F5",       "F6",       "F7",       "F8",       "F9",       "F10",      "F11",      "F12",      "print screen", "scroll lock",  "pause",    "",     "",     "",     ""},
            {   "~",        "1",        "2",        "3",        "4",        "5",        "6",        "7",        "8",        "9",        "0",        "-",        "=",        "backspace","insert",       "home",         "page up",  "numlock",  "/",    "*",    "-"},
            {   "tab",      "q",        "w",        "e",        "r",        "t",        "y",        "u",        "i",        "o",        "p",        "[",        "]",        "\\",       "delete",       "end",          "page down","7",    "8",        "9",    "+"},
            {   "caps lock","a",        "s",        "d",        "f",        "g",        "h",        "j",        "k",        "l",        ";",        "'",        "",         "enter",    "",             "",             "",         "4",    "5",        "6",    ""},
            {   "shift",    "z",        "x",        "c",        "v",        "b",        "n",        "m",        ",",        ".",        "/",        "right shift",  "↑",    "delete",   "",             "↑",            "",         "1",    "2",        "3",    "enter"},
            {   "ctrl",     "win",      "alt",      "",         "",         "space",    "",         "",         "",         "alt",      "fn",       "←",   "↓",    "→",        "←",            "↓",            "→",        "0",    "",         ".",    ""},
        };        

        /// <summary>
        /// Indexes into mouseStr.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;

        public static readonly string[] mouseStr = {
            "",       "Mouse L" ,   "Mouse R"  ,  "",       "Mouse S1"   ,     "Wheel↑"  , "Wheel↓",      "Mouse ↑",  "Mouse ↓" ,  "Mouse ←",  "Mouse →"  };

        /// <summary>
        /// Row media index - 1, column log2 of the data bit (ComboKey.KeyName).
        /// </summary>
        public static readonly string[,] mediaStr = {
            {   "My Computer",  "Windows Search","Windows Browser", "Windows Mail",   "My Media",       "prev",     "next",    "stop"},
            {   "",      "mute",        "vol -",      "vol +",       "",         "",         "",         ""  },
        };

        /// <summary>
        /// The physical matrix covers app rows 1 to 5 and columns 0 to 14; row 0 (F-keys), the
        /// columns right of it and the unmapped marker 255 are not keys of this board.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            if (appCol == INVALID_VALUE || appRow == INVALID_VALUE)
                return false;
            if (appRow < 1 || appRow > 5 || appCol > 14)
                return false;
            return true;
        }

        /// <summary>
        /// App row 1 is physical row 0; the column is unchanged. Call only after IsPhyKey.
        /// </summary>
        public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
        {
            appRow--;
        }

        public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
        {
            appRow++;
        }

        /// <summary>
        /// The trigger bit of each physical column in a row's 32-bit mask (CBKStruct.trig_key_rowN).
        /// </summary>
        public static uint[] ScanValueList = {
            1u << 0, 1u << 1, 1u << 2, 1u << 3, 1u << 4, 1u << 5, 1u << 6, 1u << 7,
            1u << 8, 1u << 9, 1u << 10, 1u << 11, 1u << 12, 1u << 13, 1u << 14,
        };
    }
}
