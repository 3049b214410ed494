/*
 * Lookup tables and small index helpers for one keyboard layout. VK_TO_INDEX turns a key code into
 * a (row, column) pair, with 0xff in both slots for codes that have no key. That pair then indexes
 * KEY_CHAR_LIST to get the key's caption: code 66 gives {4,6}, and KEY_CHAR_LIST[4,6] is "B".
 * pad_enter_detect corrects the pair for a flagged Enter code, and is_phy_key tells whether a pair
 * lies in the programmable block. app_to_phy_index and phy_to_app_index shift the row between the
 * caption grid and a grid one row shorter. Every member is static, so there is no per-instance
 * state.
 */
using System;

namespace RenraDex.Keyboard.MOON65
{
    public class KeyList
    {
        /// <summary>
        /// Indexed directly by key code from 0 through 222, which is 223 rows, so a larger code
        /// throws IndexOutOfRangeException. Slot 0 of a row is the caption row and slot 1 the
        /// caption column in KEY_CHAR_LIST. Unmapped codes hold 0xff in both slots, which
        /// is_phy_key rejects. Code 13 gives {3,13}, the Enter caption slot, which pad_enter_detect
        /// may overwrite afterwards.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,]
        {
            //0
            {0xff,0xff},
            {0xff,0xff},
            {0xff,0xff},
            {0xff,0xff},
            {0xff,0xff},
            {0xff,0xff},
            {0xff,0xff},
            {0xff,0xff},

            //8
            {   1,    13},
            {   2,     0},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {   3,    13},
            {0xff,  0xff},
            {0xff,  0xff},

            //16
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {   3,    15},
            {   3,     0},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //24
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {   1,     0},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //32
            {   5,     6},
            {   4,    15},
            {   4,    16},
            {   3,    16},
            {   2,    16},
            {   5,    12},
            {   4,    13},
            {   5,    14},

            //40
            {   5,    13},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {   1,    15},
            {   1,    16},
            {   2,    14},
            {0xff,  0xff},

            //48
            {   1,    10},
            {   1,     1},
            {   1,     2},
            {   1,     3},
            {   1,     4},
            {   1,     5},
            {   1,     6},
            {   1,     7},

            //56
            {   1,     8},
            {   1,     9},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //64
            {0xff,  0xff},
            {   3,     1},
            {   4,     6},     //b
            {   4,     4},     //c
            {   3,     3},
            {   2,     3},     //e
            {   3,     4},
            {   3,     5},

            //72
            {   3,     6},     //h
            {   2,     8},     //i
            {   3,     7},
            {   3,     8},
            {   3,     9},
            {   4,     8},     //m
            {   4,     7},
            {   2,     9},     //o

            //80
            {   2,    10},
            {   2,     1},     //q
            {   2,     4},
            {   3,     2},
            {   2,     5},
            {   2,     7},     //u
            {   4,     5},     //v
            {   2,     2},     //w

            //88
            {   4,     3},
            {   2,     6},     //y
            {   4,     2},
            {   5,     1},
            {0xff,  0xff},
            {   5,    15},
            {0xff,  0xff},
            {0xff,  0xff},

            //96
            {   5,    17},
            {   4,    17},
            {   4,    18},
            {   4,    19},
            {   3,    17},
            {   3,    18},
            {   3,    19},
            {   2,    17},

            //104
            {   2,    18},
            {   2,    19},
            {   1,    19},
            {   2,    20},
            {0xff,  0xff},
            {   1,    20},
            {   5,    19},
            {   1,    18},

            //112
            {   0,     2},
            {   0,     3},
            {   0,     4},
            {   0,     5},
            {   0,     6},
            {   0,     7},
            {   0,     8},
            {   0,     9},

            //120
            {   0,    10},
            {   0,    11},
            {   0,    12},
            {   0,    13},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //128
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //136
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //144
            {   1,    17},
            {   2,    15},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //152
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //160
            {   4, 0x00},
            {   4, 0x0c},
            {   5, 0x00},
            {   5, 0x10},
            {   5, 0x02},
            {5, 0x0a},
            {0xff,  0xff},
            {0xff,  0xff},

            //168
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //176
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //184
            {0xff,  0xff},
            {0xff,  0xff},
            {   3,     0x0A},   //186
            {   1,     0x0C},   //187
            {   4,     0x09},   //188
            {   1,     0x0B},   //189
            {   4,     0x0A},   //190
            {   4,     0x0B},   //191

            //192
            {   1,     0x0E},   //192
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //200
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //208
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},

            //216
            {0xff,  0xff},
            {0xff,  0xff},
            {0xff,  0xff},
            {   2,     0x0B},   //219
            {   2,     0x0D},   //220
            {   2,     0x0C},   //221
            {   3,     0x0B},   //222
        };

        /// <summary>
        /// Captions laid out as 6 rows of 21 columns, addressed [row, column] with pairs from
        /// VK_TO_INDEX, or with row 4, column 20 ("NumPad↲") from pad_enter_detect. Empty strings
        /// fill slots with no key. Row 0 holds F1–F12 in columns 2–13, and is_phy_key excludes that
        /// row and every column past 14.
        /// </summary>
        public static readonly string[,] KEY_CHAR_LIST = new string[,]
        {
            //0
            {
                "",    "",
                "F1",
                "F2",
                "F3",
                "F4",
                "F5",
                "F6",
                "F7",
                "F8",
                "F9",
                "F10",
                "F11",
                "F12",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
            },
            //1
            {
                "Esc",
                 "1",
                 "2",
                 "3",
                 "4",
                 "5",
                 "6",
                 "7",
                 "8",
                 "9",
                 "0",
                 "-",
                 "=",
                 "Backspace",
                 "~",    //Console
                 "PrintScreen",
                 "Insert",
                 "NumLock",
                 "NumPad/",
                 "NumPad*",
                 "NumPad-",
            },
            //2
            {
                "Tab",          //Tab
                "Q",    //Q
                "W",    //W
                "E",    //E
                "R",    //R
                "T",    //T
                "Y",    //Y
                "U",    //U
                "I",    //I
                "O",    //O
                "P",     //P
                "[",
                "]",
                " ",     //PipeBackslash
                "Del",
                "ScrollLock",
                "Home",
                "NumPad7",    
                "NumPad8",    
                "NumPad9",    
                "NumPad+",
            },
            //3
            {
                "CapsLock",
                 "A",  //A
                 "S",  //S
                 "D",  //D
                 "F",  //F
                 "G",  //G
                 "H",  //H
                 "J",  //J
                 "K",  //K
                 "L",  //L
                 ";",  //Colon
                 "'",  //DoubleQuote
                 "",
                 " ",  //Enter
                 "",
                "Pause",
                "End",
                "NumPad4",    
                "NumPad5",    
                "NumPad6",    
                "",
            },
            //4
            {
                 "Shift",       //Shift
                 "",              
                 "Z",  //Z
                 "X",	//X
                 "C",	//C
                 "V",	//V
                 "B",	//B
                 "N",	//N
                 "M",	//M
                 ",",	//Comma
                 ".",	//Dot
                 "/",	//QuestionMark
                 "Shift",
                 "↑",  //UpArrow
                 "",
                 "PageUp",
                 "PageDown",
                 "NumPad1",    
                 "NumPad2",    
                 "NumPad3",    
                 "NumPad↲",
            },
            //5
            {
                 "Ctrl",       //LCtrl
                 "Win",        //LWin
                 "Alt",      //LAlt
                  "",
                  "",
                  "",
                 "Space",
                  "",
                  "",
                  "",
                 "Alt",       //RAlt
                 "Fn",
                 "←",  //LeftArrow 
                 "↓",
                 "→",  //RightArrow
                 "Menu",
                 "Ctrl",       //RCtrl
                 "NumPad0",    
                  "",
                 "NumPad.",    
                  "",
            }
        };

        /// <summary>
        /// Mouse captions indexed 0–10. Slot 3 is empty and MClick sits at 4, and entries 5 to 10
        /// are the positions named by the WHEEL_ and MOUSE_ index fields below.
        /// </summary>
        public static readonly string[] MOUSE_CHAR_LIST = new string[11]
        {
            "",
            "LClick",
            "RClick",
            "", //MID BTN
            "MClick",
            "WheelUp",
            "WheelDown",
            "MouseUp",
            "MouseDown",
            "MouseLeft",
            "MouseRight",
        };
        /// <summary>
        /// Two rows of eight media captions, read as [row, column]; the second row only fills
        /// columns 1–3.
        /// </summary>
        public static readonly string[,] MEDIA_CHAR_LIST = new string[,] 
        {
            {
                "Mute",
                "Vol+",
                "Vol-",
                "▷||",
                "■",
                "|◁◁",
                "▷▷|",
                "Explorer",
            },
            {
                "",
                "Home",
                "Search",
                "Favourites",
                "",
                "",
                "",
                "",
            },
        };

        /// <summary>
        /// Fifteen values, each a distinct single bit, with some labelled by the inline comments.
        /// Unlike the tables above, this field is not readonly, so the array reference itself can
        /// be reassigned at run time.
        /// </summary>
        public static uint[] SCAN_VALUE_LIST = new uint[15]
        {
            0x200,//CTRL
            0x1000,
            0x800,
            0x2000,
            0x8000,
            0x20000,//alt
            0x100000,
            0x400000,
            0x40000,//win
            0x80000,
            0x2000000,//fn
            0x8,//none
            0x400,//shift
            0x4000,
            0x20000000,
        };

        /// <summary>
        /// Positions in MOUSE_CHAR_LIST, from 5 "WheelUp" to 10 "MouseRight", in list order. These
        /// are plain static fields, so assigning one changes every later lookup that reads it.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;

        /// <summary>
        /// Overrides the pair already read from VK_TO_INDEX when the low byte is 13 and bits 8–11
        /// hold 1; otherwise row and col stay as passed in. Bits above 11 are ignored. Example:
        /// 0x10D splits into 0x0D and 0x100, so the pair becomes {4,20}, the "NumPad↲" caption,
        /// whereas plain 13 keeps the table's {3,13}.
        /// </summary>
        public static void pad_enter_detect(int vkCode, ref byte row, ref byte col)
        {
            if (((vkCode & 0xff) == 13) &&
                ((vkCode & 0xf00) == 0x100))
            {
                row = 4;
                col = 20;
            }
        }

        /// <summary>
        /// True only for rows of 1 or more with columns of 14 or less: the block from the Esc row
        /// down, in the leftmost fifteen columns. Row 0 (F-keys) and columns 15–20 give false.
        /// Example: {1,13} from code 8 is true, and {2,16} from code 36 is false.
        /// </summary>
        public static bool is_phy_key(byte appRow, byte appCol)
        {
            // The 0xff marker must be caught first: a column of 0xff would fail the ≤14 test
            // anyway, but a row of 0xff would pass the ≥1 test.
            if (appCol == 255 || appRow == 255)
            {
                return false;
            }
            else if (appRow >= 1 && appCol <= 14)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Turns a caption row into a zero-based row one smaller and leaves the column unchanged.
        /// Rows 1–5 become 0–4, which together with the columns 0–14 accepted by is_phy_key fit a 5
        /// × 15 grid. Row 0 has no counterpart, so filter with is_phy_key first.
        /// </summary>
        public static void app_to_phy_index(ref byte app_row, ref byte app_col)
        {
            app_row -= 1;
        }

        /// <summary>
        /// Inverse of app_to_phy_index: adds the row back with the column unchanged, so a round
        /// trip returns the original pair.
        /// </summary>
        public static void phy_to_app_index(ref byte app_row, ref byte app_col)
        {
            app_row += 1;
        }
    }
}
