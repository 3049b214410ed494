namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Lookup tables tying Windows virtual-key codes to (row, column) positions, plus labels for
    /// those positions, mouse actions and media keys.
    /// </summary>
    public class KeyList
    {
        /// <summary>
        /// Indexed by virtual-key code, with one {row, column} pair per code from 0x00 through
        /// 0xDE. {0xFF, 0xFF} marks a code with no position. Example: 'A' is 0x41, giving row 3,
        /// column 1, and keyStr[3, 1] is "A". A code above 0xDE lies outside the first dimension,
        /// and indexing with it throws IndexOutOfRangeException. Some positions are shared: VK_NEXT
        /// and VK_NUMPAD7 both give {2, 15}, and VK_DOWN and VK_RCONTROL both give {5, 13}. A
        /// position therefore cannot be turned back into a single code.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,]
        {
            {0xFF, 0xFF},       // 0x00 undefined                                             
            {0xFF, 0xFF},       // 0x01 VK_LBUTTON
            {0xFF, 0xFF},       // 0x02 VK_RBUTTON
            {0xFF, 0xFF},       // 0x03 VK_CANCEL
            {0xFF, 0xFF},       // 0x04 VK_MBUTTON
            {0xFF, 0xFF},       // 0x05 VK_XBUTTON1
            {0xFF, 0xFF},       // 0x06 VK_XBUTTON2
            {0xFF, 0xFF},       // 0x07 undefined
            {1, 13},       // 0x08 VK_BACK  
            {2, 0},       // 0x09 VK_TAB   
            {0xFF, 0xFF},       // 0x0A reserved
            {0xFF, 0xFF},       // 0x0B reserved
            {0xFF, 0xFF},       // 0x0C VK_CLEAR
            {3, 13},       // 0x0D VK_RETURN
            {0xFF, 0xFF},       // 0x0E undefined
            {0xFF, 0xFF},       // 0x0F undefined
            {0xFF, 0xFF},       // 0x10 VK_SHIFT 
            {0xFF, 0xFF},       // 0x11 VK_CONTROL
            {0xFF, 0xFF},       // 0x12 VK_MENU  
            {0, 17},       // 0x13 VK_PAUSE 
            {3, 0},       // 0x14 VK_CAPITAL
            {0xFF, 0xFF},       // 0x15 VK_KANA, VK_HANGUEL, VK_HANGUL
            {0xFF, 0xFF},       // 0x16 undefined
            {0xFF, 0xFF},       // 0x17 VK_JUNJA
            {0xFF, 0xFF},       // 0x18 VK_FINAL
            {0xFF, 0xFF},       // 0x19 VK_HANJA VK_KANJI
            {0xFF, 0xFF},       // 0x1A undefined
            {0, 0},      // 0x1B VK_ESCAPE
            {0xFF, 0xFF},       // 0x1C VK_CONVERT
            {0xFF, 0xFF},       // 0x1D VK_NONCONVERT
            {0xFF, 0xFF},       // 0x1E VK_ACCEPT
            {0xFF, 0xFF},       // 0x1F VK_MODECHANGE
            {5, 5},       // 0x20 VK_SPACE  
            {2, 14},       // 0x21 VK_PRIOR  
            {2, 15},       // 0x22 VK_NEXT   
            {2, 19},       // 0x23 VK_END    
            {1, 19},       // 0x24 VK_HOME   
            {5, 12},       // 0x25 VK_LEFT   
            {4, 13},       // 0x26 VK_UP     
            {5, 14},       // 0x27 VK_RIGHT  
            {5, 13},       // 0x28 VK_DOWN   
            {0xFF, 0xFF},       // 0x29 VK_SELECT 
            {0xFF, 0xFF},       // 0x2A VK_PRINT  
            {0xFF, 0xFF},       // 0x2B VK_EXECUTE
            {0, 15},       // 0x2C VK_SNAPSHOT
            {0, 18},       // 0x2D VK_INSERT 
            {1, 14},       // 0x2E VK_DELETE 
            {0xFF, 0xFF},       // 0x2F VK_HELP 
            {1, 10},       // 0x30 '0'
            {1, 1},       // 0x31 '1'
            {1, 2},       // 0x32 '2'
            {1, 3},       // 0x33 '3'
            {1, 4},       // 0x34 '4'
            {1, 5},       // 0x35 '5'
            {1, 6},       // 0x36 '6'
            {1, 7},       // 0x37 '7'
            {1, 8},       // 0x38 '8'
            {1, 9},       // 0x39 '9'
            {0xFF, 0xFF},       // 0x3A undefined 
            {0xFF, 0xFF},       // 0x3B undefined 
            {0xFF, 0xFF},       // 0x3C undefined 
            {0xFF, 0xFF},       // 0x3D undefined 
            {0xFF, 0xFF},       // 0x3E undefined 
            {0xFF, 0xFF},       // 0x3F undefined 
            {0xFF, 0xFF},       // 0x40 undefined 
            {3, 1},       // 0x41 'A'
            {4, 5},       // 0x42 'B'
            {4, 3},       // 0x43 'C'
            {3, 3},       // 0x44 'D'
            {2, 3},       // 0x45 'E'
            {3, 4},       // 0x46 'F'
            {3, 5},       // 0x47 'G'
            {3, 6},       // 0x48 'H'
            {2, 8},       // 0x49 'I'
            {3, 7},       // 0x4A 'J'
            {3, 8},       // 0x4B 'K'
            {3, 9},       // 0x4C 'L'
            {4, 7},       // 0x4D 'M'
            {4, 6},       // 0x4E 'N'
            {2, 9},       // 0x4F 'O'
            {2, 10},       // 0x50 'P'
            {2, 1},       // 0x51 'Q'
            {2, 4},       // 0x52 'R'
            {3, 2},       // 0x53 'S'
            {2, 5},       // 0x54 'T'
            {2, 7},       // 0x55 'U'
            {4, 4},       // 0x56 'V'
            {2, 2},       // 0x57 'W'
            {4, 2},       // 0x58 'X'
            {2, 6},       // 0x59 'Y'
            {4, 1},       // 0x5A 'Z'
            {5, 1},       // 0x5B VK_LWIN
            {0xFF, 0xFF},       // 0x5C VK_RWIN
            {3, 19},       // 0x5D VK_APPS 
            {0xFF, 0xFF},       // 0x5E undefined 
            {0xFF, 0xFF},       // 0x5F VK_SLEEP
            {5, 15},       // 0x60 VK_NUMPAD0
            {4, 15},       // 0x61 VK_NUMPAD1
            {4, 16},       // 0x62 VK_NUMPAD2
            {4, 17},       // 0x63 VK_NUMPAD3
            {3, 15},       // 0x64 VK_NUMPAD4
            {3, 16},       // 0x65 VK_NUMPAD5
            {3, 17},       // 0x66 VK_NUMPAD6
            {2, 15},       // 0x67 VK_NUMPAD7
            {2, 16},       // 0x68 VK_NUMPAD8
            {2, 17},       // 0x69 VK_NUMPAD9
            {1, 17},       // 0x6A VK_MULTIPLY
            {2, 18},       // 0x6B VK_ADD     
            {4, 18},       // 0x6C VK_SEPARATOR
            {1, 18},       // 0x6D VK_SUBTRACT
            {5, 17},       // 0x6E VK_DECIMAL 
            {1, 16},       // 0x6F VK_DIVIDE  
            {0, 2},       // 0x70 VK_F1      
            {0, 3},       // 0x71 VK_F2      
            {0, 4},       // 0x72 VK_F3      
            {0, 5},       // 0x73 VK_F4      
            {0, 6},       // 0x74 VK_F5      
            {0, 7},       // 0x75 VK_F6      
            {0, 8},       // 0x76 VK_F7      
            {0, 9},       // 0x77 VK_F8      
            {0, 10},       // 0x78 VK_F9      
            {0, 11},       // 0x79 VK_F10     
            {0, 12},       // 0x7A VK_F11     
            {0, 13},       // 0x7B VK_F12     
            {0xFF, 0xFF},       // 0x7C VK_F13     
            {0xFF, 0xFF},       // 0x7D VK_F14     
            {0xFF, 0xFF},       // 0x7E VK_F15     
            {0xFF, 0xFF},       // 0x7F VK_F16     
            {0xFF, 0xFF},       // 0x80 VK_F17     
            {0xFF, 0xFF},       // 0x81 VK_F18     
            {0xFF, 0xFF},       // 0x82 VK_F19     
            {0xFF, 0xFF},       // 0x83 VK_F20     
            {0xFF, 0xFF},       // 0x84 VK_F21     
            {0xFF, 0xFF},       // 0x85 VK_F22     
            {0xFF, 0xFF},       // 0x86 VK_F23     
            {0xFF, 0xFF},       // 0x87 VK_F24     
            {0xFF, 0xFF},       // 0x88 reserved     
            {0xFF, 0xFF},       // 0x89 reserved     
            {0xFF, 0xFF},       // 0x8A reserved     
            {0xFF, 0xFF},       // 0x8B reserved     
            {0xFF, 0xFF},       // 0x8C reserved     
            {0xFF, 0xFF},       // 0x8D reserved     
            {0xFF, 0xFF},       // 0x8E reserved     
            {0xFF, 0xFF},       // 0x8F reserved     
            {1, 15},       // 0x90 VK_NUMLOCK   
            {0, 16},       // 0x91 VK_SCROLL    
            {0xFF, 0xFF},       // 0x92 OEM specific 
            {0xFF, 0xFF},       // 0x93 OEM specific 
            {0xFF, 0xFF},       // 0x94 OEM specific 
            {0xFF, 0xFF},       // 0x95 OEM specific 
            {0xFF, 0xFF},       // 0x96 OEM specific 
            {0xFF, 0xFF},       // 0x97 unassigned   
            {0xFF, 0xFF},       // 0x98 unassigned   
            {0xFF, 0xFF},       // 0x99 unassigned   
            {0xFF, 0xFF},       // 0x9A unassigned   
            {0xFF, 0xFF},       // 0x9B unassigned   
            {0xFF, 0xFF},       // 0x9C unassigned   
            {0xFF, 0xFF},       // 0x9D unassigned   
            {0xFF, 0xFF},       // 0x9E unassigned   
            {0xFF, 0xFF},       // 0x9F unassigned   
            {4, 0},       // 0xA0 VK_LSHIFT    
            {4, 12},       // 0xA1 VK_RSHIFT    
            {5, 0},       // 0xA2 VK_LCONTROL  
            {5, 13},       // 0xA3 VK_RCONTROL  
            {5, 2},       // 0xA4 VK_LMENU    
            {5, 10},       // 0xA5 VK_RMENU    
            {0xFF, 0xFF},       // 0xA6 VK_BROWSER_BACK       
            {0xFF, 0xFF},       // 0xA7 VK_BROWSER_FORWARD    
            {0xFF, 0xFF},       // 0xA8 VK_BROWSER_REFRESH    
            {0xFF, 0xFF},       // 0xA9 VK_BROWSER_STOP       
            {0xFF, 0xFF},       // 0xAA VK_BROWSER_SEARCH     
            {0xFF, 0xFF},       // 0xAB VK_BROWSER_FAVORITES  
            {0xFF, 0xFF},       // 0xAC VK_BROWSER_HOME       
            {0xFF, 0xFF},       // 0xAD VK_VOLUME_MUTE        
            {0xFF, 0xFF},       // 0xAE VK_VOLUME_DOWN        
            {0xFF, 0xFF},       // 0xAF VK_VOLUME_UP          
            {0xFF, 0xFF},       // 0xB0 VK_MEDIA_NEXT_TRACK   
            {0xFF, 0xFF},       // 0xB1 VK_MEDIA_PREV_TRACK   
            {0xFF, 0xFF},       // 0xB2 VK_MEDIA_STOP         
            {0xFF, 0xFF},       // 0xB3 VK_MEDIA_PLAY_PAUSE   
            {0xFF, 0xFF},       // 0xB4 VK_LAUNCH_MAIL        
            {0xFF, 0xFF},       // 0xB5 VK_LAUNCH_MEDIA_SELECT 
            {0xFF, 0xFF},       // 0xB6 VK_LAUNCH_APP1        
            {0xFF, 0xFF},       // 0xB7 VK_LAUNCH_APP2        
            {0xFF, 0xFF},       // 0xB8 reserved             
            {0xFF, 0xFF},       // 0xB9 reserved             
            {3, 10},       // 0xBA OEM specific  ';:'      
            {1, 12},       // 0xBB OEM specific  '+'       
            {4, 8},       // 0xBC OEM specific  ','       
            {1, 11},       // 0xBD OEM specific  '-'       
            {4, 9},       // 0xBE OEM specific  '.'       
            {4, 10},       // 0xBF OEM specific  '/?'      
            {1, 0},       // 0xC0 OEM specific  '`~'      
            {0xFF, 0xFF},       // 0xC1 reserved             
            {0xFF, 0xFF},       // 0xC2 reserved             
            {0xFF, 0xFF},       // 0xC3 reserved             
            {0xFF, 0xFF},       // 0xC4 reserved             
            {0xFF, 0xFF},       // 0xC5 reserved             
            {0xFF, 0xFF},       // 0xC6 reserved             
            {0xFF, 0xFF},       // 0xC7 reserved             
            {0xFF, 0xFF},       // 0xC8 reserved             
            {0xFF, 0xFF},       // 0xC9 reserved             
            {0xFF, 0xFF},       // 0xCA reserved             
            {0xFF, 0xFF},       // 0xCB reserved             
            {0xFF, 0xFF},       // 0xCC reserved             
            {0xFF, 0xFF},       // 0xCD reserved             
            {0xFF, 0xFF},       // 0xCE reserved             
            {0xFF, 0xFF},       // 0xCF reserved             
            {0xFF, 0xFF},       // 0xD0 reserved             
            {0xFF, 0xFF},       // 0xD1 reserved             
            {0xFF, 0xFF},       // 0xD2 reserved             
            {0xFF, 0xFF},       // 0xD3 reserved             
            {0xFF, 0xFF},       // 0xD4 reserved             
            {0xFF, 0xFF},       // 0xD5 reserved             
            {0xFF, 0xFF},       // 0xD6 reserved             
            {0xFF, 0xFF},       // 0xD7 reserved             
            {0xFF, 0xFF},       // 0xD8 unassigned           
            {0xFF, 0xFF},       // 0xD9 unassigned           
            {0xFF, 0xFF},       // 0xDA unassigned           
            {2, 11},       // 0xDB OEM specific  '[{'      
            {2, 13},       // 0xDC OEM specific  '\|'      
            {2, 12},       // 0xDD OEM specific  ']}'      
            {3, 11},       // 0xDE OEM specific  ''"'      
        };

        public static readonly string[,] keyStr = new string[,]
        {
            {"Esc", "\u00A0", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10", "F11", "F12", "\u00A0", "Print\r\nScreen", "Scroll\r\nLock", "Pause\r\nBreak", "\u00A0", "M1"},
            {"~\r\n`", "Num\r\nLock", "|\r\n\\", "Home", "Page\r\nUp", "Num ਲ਼", "Num ੱ", "Num \n赱", "Num ੘", "Num ੗", "Num ੑ", "Num\r\n+", "Delete", "Page\r\nDown", "Backspace", "INS", "਷奢巃ᔾ", "ⴳᔾ", "›ᔾ", "ļ"},
            {"Tab", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "{\r\n[", "}\n赱]", "|\r\n\\*", "\u00A0", "End", "Num\r\n7", "Num\r\n8", "Num\r\n9", "Num \n↣"},
            {"CapsLock", "A", "S", "D", "F", "G", "H", "J", "K", "L", ":\r\n;", "\"\r\n'", "\u00A0", "Enter", "\u00A0", "\u00A0", "Num ੪", "Num ੥", "Num ੦", "\u00A0"},
            {"\u00A0", "Z", "X", "C", "V", "B", "N", "M", "<\r\n,", ">\r\n.", "?\r\n/", "Shift", "\u00A0", "Shift", "\u00A0", "\u00A0", "Num \n↡", "Num \n赱", "Num \n↢", "\u00A0"},
            {"SK75", "Ctrl", "Win", "Alt", "", "\u00A0", "Space", "\u00A0", "\u00A0", "\u00A0", "Alt", "Fn", "\u00A0", "Ctrl", "\u00A0", "\u00A0", "Num\r\n0", "Num\r\n.", "Num\r\nEnter", "M26"},
        };

        /// <summary>
        /// Index 0 is the blank entry. Indexes 5 to 10 must stay in step with the *_INDEX constants
        /// below.
        /// </summary>
        public static readonly string[] mouseStr = new string[]
        {
            "\u00A0",
            "Left Mouse", 
            "Right Mouse", 
            "M1", 
            "M2", 
            "Wheel Up", 
            "Wheel Down", 
            "Mouse Up", 
            "Mouse Down", 
            "Mouse Left", 
            "Mouse Right",
        };

        public static readonly string[,] mediaStr = new string[,]
        {
            {"Mute", "Vol-", "Vol+", "Play", "Stop", "Pre", "Next", "Calculator", },
            {"\u00A0", "Home", "E-Mail", "Browser", "\u00A0", "\u00A0", "\u00A0", "\u00A0", },
        };


        /// <summary>
        /// Positions in mouseStr, e.g. WHEEL_UP_INDEX 5 reads "Wheel Up" and MOUSE_RIGHT_INDEX 10
        /// reads "Mouse Right". These statics are writable, so changing one of them or reordering
        /// mouseStr changes which label goes with each action.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;
        /// <summary>
        /// Fifteen values, each a single distinct bit (1u is bit 0, 536870912u is bit 29), so any
        /// subset can be ORed into one uint and each entry tested on its own.
        /// </summary>
        public static uint[] ScanValueList = { 
            2048u,
            512u,
            536870912u,
            64u,
            8u,
            32u,
            4096u,
            1024u,
            1u,
            4u,
            16u,
            262144u,
            524288u,
            33554432u,
            8192u,
        };

        /// <summary>
        /// Changes row and col only for that one Enter variant and leaves them as passed in for
        /// every other code, so they should already hold the VK_TO_INDEX result.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            // Low byte 0x0D is VK_RETURN, which VK_TO_INDEX alone puts at {3, 13}. The 0x0F00 bits
            // must be exactly 0x100. So 0x10D moves the key to {4, 18}, while 0x00D or 0x30D leave
            // row and col as they were. Bits above 0x0FFF play no part.
            if ((vkCode & 0x00FF) == 0x0D && (vkCode & 0x0F00) == 0x100)
            {
                row = 4;
                col = 18;
            }
        }

        /// <summary>
        /// True only for a mapped position whose column is 0 to 14.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            // 0xFF in either coordinate is VK_TO_INDEX's marker for an unmapped code.
            if (appCol == 0xFF || appRow == 0xFF)
                return false;
            // Once 0xFF is ruled out, only the column decides the result. Example: VK_DECIMAL at
            // {5, 17} gives false, and VK_RETURN at {3, 13} gives true.
            if (appRow >= 0 && appCol <= 14)  //5, 14
                return true;
            return false;
        }

        public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
        {
        }

        public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
        {
        }
    }
}
