/*
 * Maps Windows virtual-key codes onto a six-row keyboard grid and holds the data that programs
 * each key in that grid. A virtual-key code indexes VK_TO_INDEX to get a (row, column) pair, and
 * that same pair indexes keyStr for the key's label and the Key cells of FullKeyProg for its
 * settings. Each Key holds a mode, a lock flag and three optional payloads: a single remapped
 * action, a multi-step macro stored as parallel per-step arrays, or a media action. The payload
 * classes have Clone methods that copy their value data, so a copy can be edited without changing
 * the source. TrigText is a string holder that raises PropertyChanged when its text is set.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.Mix96
{
    public class KeyList
    {
        /// <summary>
        /// Changes row and col only for one combined code and otherwise leaves the caller's values
        /// untouched, so callers should fill them from VK_TO_INDEX first and then call this to
        /// override.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            // Both masked tests must pass: the low byte must be 13 and bits 8 to 11 must equal
            // 0x100. For example, 0x10D sets (4, 17), while plain 13 or 0x30D changes nothing.
            if ((vkCode & 0xFF) == 13 && (vkCode & 0xF00) == 0x100)
            {
                row = 4;//R5
                col = 17;//C18
            }
        }

        /// <summary>
        /// Returns true only for a pair that is not the 255 "no key" marker and whose column is at
        /// most 17. For example, (4, 17) is accepted and (2, 18) is rejected.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            if (appCol != 255 && appRow != 255)
            {
                // A byte is never negative, so the row test always passes and only the column
                // bound decides.
                if (appRow >= 0 && appCol <= 17)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
        {
        }

        public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
        {
        }

        /// <summary>
        /// Indexed by virtual-key code 0 to 222, with each entry holding {row, column} into the
        /// same grid as keyStr; {255, 255} marks a code with no key. For example, code 65 ('A')
        /// gives {3, 1}, and keyStr[3, 1] is "A". Any code above 222 throws
        /// IndexOutOfRangeException, so callers must range-check first.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,] {
            { 255, 255 }, // 0
            { 255, 255 }, // 1
            { 255, 255 }, // 2
            { 255, 255 }, // 3
            { 255, 255 }, // 4
            { 255, 255 }, // 5
            { 255, 255 }, // 6
            { 255, 255 }, // 7
            { 1, 13 }, // VK_BACK 8
            { 2, 0 }, // VK_TAB 9
            { 255, 255 }, // 10
            { 255, 255 }, // 11
            { 255, 255 }, // 12
            { 3, 13 }, // VK_RETURN 13
            { 255, 255 }, // 14
            { 255, 255 }, // 15
            { 255, 255 }, // 16
            { 255, 255 }, // 17
            { 255, 255 }, // 18
            { 2, 18 }, // VK_PAUSE 19
            { 3, 0 }, // VK_CAPITAL 20
            { 255, 255 }, // 21
            { 255, 255 }, // 22
            { 255, 255 }, // 23
            { 255, 255 }, // 24
            { 255, 255 }, // 25
            { 255, 255 }, // 26
            { 0, 0 }, // VK_ESCAPE 27
            { 255, 255 }, // 28
            { 255, 255 }, // 29
            { 255, 255 }, // 30
            { 255, 255 }, // 31
            { 5, 5 }, // VK_SPACE 32
            { 0, 16 }, // VK_PRIOR 33
            { 0, 17 }, // VK_NEXT 34
            { 0, 15 }, // VK_END 35
            { 0, 14 }, // VK_HOME 36
            { 5, 12 }, // VK_LEFT 37
            { 4, 13 }, // VK_UP 38
            { 5, 14 }, // VK_RIGHT 39
            { 5, 13 }, // VK_DOWN 40
            { 255, 255 }, // 41
            { 255, 255 }, // 42
            { 255, 255 }, // 43
            { 0, 18 }, // VK_SNAPSHOT 44
            { 0, 13 }, // VK_INSERT 45
            { 3, 12 }, // VK_DELETE 46
            { 255, 255 }, // 47
            { 1, 10 }, // '0' 48
            { 1, 1 }, // '1' 49
            { 1, 2 }, // '2' 50
            { 1, 3 }, // '3' 51
            { 1, 4 }, // '4' 52
            { 1, 5 }, // '5' 53
            { 1, 6 }, // '6' 54
            { 1, 7 }, // '7' 55
            { 1, 8 }, // '8' 56
            { 1, 9 }, // '9' 57
            { 255, 255 }, // 58
            { 255, 255 }, // 59
            { 255, 255 }, // 60
            { 255, 255 }, // 61
            { 255, 255 }, // 62
            { 255, 255 }, // 63
            { 255, 255 }, // 64
            { 3, 1 }, // 'A' 65
            { 4, 5 }, // 'B' 66
            { 4, 3 }, // 'C' 67
            { 3, 3 }, // 'D' 68
            { 2, 3 }, // 'E' 69
            { 3, 4 }, // 'F' 70
            { 3, 5 }, // 'G' 71
            { 3, 6 }, // 'H' 72
            { 2, 8 }, // 'I' 73
            { 3, 7 }, // 'J' 74
            { 3, 8 }, // 'K' 75
            { 3, 9 }, // 'L' 76
            { 4, 7 }, // 'M' 77
            { 4, 6 }, // 'N' 78
            { 2, 9 }, // 'O' 79
            { 2, 10 }, // 'P' 80
            { 2, 1 }, // 'Q' 81
            { 2, 4 }, // 'R' 82
            { 3, 2 }, // 'S' 83
            { 2, 5 }, // 'T' 84
            { 2, 7 }, // 'U' 85
            { 4, 4 }, // 'V' 86
            { 2, 2 }, // 'W' 87
            { 4, 2 }, // 'X' 88
            { 2, 6 }, // 'Y' 89
            { 4, 1 }, // 'Z' 90
            { 5, 1 }, // VK_LWIN 91
            { 255, 255 }, // VK_RWIN 92
            { 3, 18 }, // VK_APPS 93
            { 255, 255 }, // 94
            { 255, 255 }, // 95
            { 5, 15 }, // VK_NUMPAD0 96
            { 4, 14 }, // VK_NUMPAD1 97
            { 4, 15 }, // VK_NUMPAD2 98
            { 4, 16 }, // VK_NUMPAD3 99
            { 3, 14 }, // VK_NUMPAD4 100
            { 3, 15 }, // VK_NUMPAD5 101
            { 3, 16 }, // VK_NUMPAD6 102
            { 2, 14 }, // VK_NUMPAD7 103
            { 2, 15 }, // VK_NUMPAD8 104
            { 2, 16 }, // VK_NUMPAD9 105
            { 1, 16 }, // VK_MULTIPLY 106
            { 2, 17 }, // VK_ADD 107
            { 4, 17 }, // VK_SEPARATOR 108
            { 1, 17 }, // VK_SUBTRACT 109
            { 5, 16 }, // VK_DECIMAL 110
            { 1, 15 }, // VK_DIVIDE 111
            { 0, 1 }, // VK_F1 112
            { 0, 2 }, // VK_F2 113
            { 0, 3 }, // VK_F3 114
            { 0, 4 }, // VK_F4 115
            { 0, 5 }, // VK_F5 116
            { 0, 6 }, // VK_F6 117
            { 0, 7 }, // VK_F7 118
            { 0, 8 }, // VK_F8 119
            { 0, 9 }, // VK_F9 120
            { 0, 10 }, // VK_F10 121
            { 0, 11 }, // VK_F11 122
            { 0, 12 }, // VK_F12 123
            { 255, 255 }, // 124
            { 255, 255 }, // 125
            { 255, 255 }, // 126
            { 255, 255 }, // 127
            { 255, 255 }, // 128
            { 255, 255 }, // 129
            { 255, 255 }, // 130
            { 255, 255 }, // 131
            { 255, 255 }, // 132
            { 255, 255 }, // 133
            { 255, 255 }, // 134
            { 255, 255 }, // 135
            { 255, 255 }, // 136
            { 255, 255 }, // 137
            { 255, 255 }, // 138
            { 255, 255 }, // 139
            { 255, 255 }, // 140
            { 255, 255 }, // 141
            { 255, 255 }, // 142
            { 255, 255 }, // 143
            { 1, 14 }, // VK_NUMLOCK 144
            { 1, 18 }, // VK_SCROLL 145
            { 255, 255 }, // 146
            { 255, 255 }, // 147
            { 255, 255 }, // 148
            { 255, 255 }, // 149
            { 255, 255 }, // 150
            { 255, 255 }, // 151
            { 255, 255 }, // 152
            { 255, 255 }, // 153
            { 255, 255 }, // 154
            { 255, 255 }, // 155
            { 255, 255 }, // 156
            { 255, 255 }, // 157
            { 255, 255 }, // 158
            { 255, 255 }, // 159
            { 4, 0 }, // VK_LSHIFT 160
            { 4, 12 }, // VK_RSHIFT 161
            { 5, 0 }, // VK_LCONTROL 162
            { 5, 10 }, // VK_RCONTROL 163
            { 5, 2 }, // VK_LMENU 164
            { 5, 9 }, // VK_RMENU 165
            { 255, 255 }, // 166
            { 255, 255 }, // 167
            { 255, 255 }, // 168
            { 255, 255 }, // 169
            { 255, 255 }, // 170
            { 255, 255 }, // 171
            { 255, 255 }, // 172
            { 255, 255 }, // 173
            { 255, 255 }, // 174
            { 255, 255 }, // 175
            { 255, 255 }, // 176
            { 255, 255 }, // 177
            { 255, 255 }, // 178
            { 255, 255 }, // 179
            { 255, 255 }, // 180
            { 255, 255 }, // 181
            { 255, 255 }, // 182
            { 255, 255 }, // 183
            { 255, 255 }, // 184
            { 255, 255 }, // 185
            { 3, 10 }, // ';' 186
            { 1, 12 }, // '=' 187
            { 4, 8 }, // ',' 188
            { 1, 11 }, // '-' 189
            { 4, 9 }, // '.' 190
            { 4, 10 }, // '/' 191
            { 1, 0 }, // '`' 192
            { 255, 255 }, // 193
            { 255, 255 }, // 194
            { 255, 255 }, // 195
            { 255, 255 }, // 196
            { 255, 255 }, // 197
            { 255, 255 }, // 198
            { 255, 255 }, // 199
            { 255, 255 }, // 200
            { 255, 255 }, // 201
            { 255, 255 }, // 202
            { 255, 255 }, // 203
            { 255, 255 }, // 204
            { 255, 255 }, // 205
            { 255, 255 }, // 206
            { 255, 255 }, // 207
            { 255, 255 }, // 208
            { 255, 255 }, // 209
            { 255, 255 }, // 210
            { 255, 255 }, // 211
            { 255, 255 }, // 212
            { 255, 255 }, // 213
            { 255, 255 }, // 214
            { 255, 255 }, // 215
            { 255, 255 }, // 216
            { 255, 255 }, // 217
            { 255, 255 }, // 218
            { 2, 11 }, // '[' 219
            { 2, 13 }, // '\' 220
            { 2, 12 }, // ']' 221
            { 3, 11 }, // ''' 222
        };

        /// <summary>
        /// Key labels indexed [row, column] in the coordinates that VK_TO_INDEX produces; this
        /// gives six rows of nineteen columns (0 to 18). Empty or blank strings mark positions with
        /// nothing to show.
        /// </summary>
        public static readonly string[,] keyStr = new string[,] {
            {/*R1 */  "Esc"         , "F1 "       , "F2"            , "F3"       , "F4"             , "F5"           , "F6"       , "F7"      , "F8"          , "F9"          , "F10"        , "F11"      , "F12"        , "NumLck"   , "Ins"        , "Home"   , "PagUp"     , "Enter",           "Macro"           },
            {/*R2 */  "`/~"         , "1/!"       , "2/@"           , "3/#"      , "4/$"            , "5/%"          , "6/^"      , "7/&"     , "8/*"         , "9/("         , "0/)"        , "-/_"      , "=/+"        , "Num/"     , "Num*"       , "Num-"   , "BackSpace" ,   " "          , "KM_MOS_WHEEL_UP"},
            {/*R3 */  "Tab"         , "Q"         , "W"             , "E"        , "R"              , "T"            , "Y"        , "U"       , "I"           , "O"           , "P"          , "[/{"      , "]/}"        , "Num7/Home", "Num8/<>"    , "Num9/PgU" , "Num+"           , "  "          , "KM_MOS_WHEEL_DN" },
            {/*R4 */  "CapsLock"    , "A"         , "S"             , "D"        , "F"              , "G"            , "H"        , "J"       , "K"           , "L"           , "; /:"       , " ' / \"  ", "\\/|"         , "Num4/<"   , "Num5/Clear" , "Num6/>"   , ""               , "  "          , "KM_MOS_UP"       },
            {/*R5 */  "LShift"      , "Z"         , "X"             , "C"        , "V"              , "B"            , "N"        , "M"       , ", /<"        , ". />"        , "/ /?"       , "RShift"   , ""             , "Num1/End" , "Num2/Dn"    , "Num3/PgD" , "Enter"          , "  "          , "KM_MOS_DN"       },
            {/*R6 */  "LCtrl"       , ""          , "LAlt"          , ""         , ""               , ""             , ""         , ""        , ""            , ""            , "RAlt"       , ""         , "RCtrl"      , "Num0/Ins" , ""           , "Num./Del" , "  "             , "  "          , "KM_MOS_LEFT"     },
        };

        /// <summary>
        /// Labels for mouse actions, indexed by the *_INDEX values below. For example, index 5
        /// gives " Wheel Up " and index 10 gives " Mouse Right  ".
        /// </summary>
        public static readonly string[] mouseStr = new string[] {
            " Nothing "     , 
            " Mouse_Left "  , " Mouse_Right "  ,
            " Mouse_Middle" ,
            " Mouse_XY "    , 
            " Wheel Up "    , 
            " Wheel Down "  ,
            " Mouse Up  "   ,
            " Mouse Down  " ,
            " Mouse Left  " ,
            " Mouse Right  " ,
        };

        /// <summary>
        /// Positions of the wheel entries in mouseStr, so mouseStr[WHEEL_DOWN_INDEX] is " Wheel
        /// Down ".
        /// </summary>
        public static byte WHEEL_UP_INDEX   = 0x05;
        public static byte WHEEL_DOWN_INDEX = 0x06;

        /// <summary>
        /// Positions 7 to 10 in mouseStr, the last four labels of that array.
        /// </summary>
        public static byte MOUSE_UP_INDEX   = 0x07;
        public static byte MOUSE_DOWN_INDEX = 0x08;
        public static byte MOUSE_LEFT_INDEX = 0x09;
        public static byte MOUSE_RIGHT_INDEX = 0x0A;

        /// <summary>
        /// A 2-by-8 label table; the first row holds seven media labels and a trailing empty
        /// string, and the second row is all empty strings.
        /// </summary>
        public static readonly string[,] mediaStr = new string[,] {
            {
                " Media_Play " , " Media_Stop   " , 
                "Media_Pre "  , "Media_Next ",
                " VOL_UP  "   , " VOL_DOWN  " , 
                " SYS_MUTE  " , ""
            },
            {
                "" , "" ,
                "" , "" ,
                "" , "" ,
                "" , ""
            },
        };

        /// <summary>
        /// Eighteen values, each with exactly one bit set and no bit repeated. Any set of them can
        /// therefore be OR-ed into one uint and each entry tested on its own with a bitwise AND.
        /// </summary>
        public static uint[] ScanValueList = new uint[] {
            0x00002000, 0x00001000, 0x00000100, 0x00040000,
            0x00000020, 0x00020000, 0x00000200, 0x00004000,
            0x00000080, 0x00000040, 0x00000008, 0x00000004,
            0x00000002, 0x80000000, 0x40000000, 0x20000000,
            0x00000010, 0x00800000
        };
    }

    /// <summary>
    /// A single-action key setting; every field is a value type.
    /// </summary>
    [System.Serializable]
    public class ModKey
    {
        public byte type;
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public UInt16 mouseX, mouseY;
        public byte mouseWheel;
        public byte mode;
        public UInt16 interval;

        /// <summary>
        /// Because all nine fields are value types, the copy shares nothing with the source and can
        /// be changed independently.
        /// </summary>
        public ModKey Clone()
        {
            ModKey p = new ModKey
            {
                type = this.type,
                keyCol = this.keyCol,
                keyRow = this.keyRow,
                mouseButton = this.mouseButton,
                mouseX = this.mouseX,
                mouseY = this.mouseY,
                mouseWheel = this.mouseWheel,
                mode = this.mode,
                interval = this.interval,
            };
            return p;
        }
    }

    /// <summary>
    /// A macro held as parallel arrays, where index i in interval, type, keyCol, keyRow,
    /// mouseButton and status together describe step i.
    /// </summary>
    [System.Serializable]
    public class ProgKey
    {
        public const int MAX_PROG_STEP = 360;

        public UInt16 step;
        public byte isRoll;
        public UInt16 rollDelay;
        public uint[] interval;
        public byte[] type;
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;
        public int upCnt;
        public int downCnt;

        /// <summary>
        /// Allocates all six per-step arrays with the same length so that one index is valid in
        /// each of them.
        /// </summary>
        public ProgKey(UInt16 step)
        {
            interval = new uint[step];
            type = new byte[step];
            keyCol = new byte[step];
            keyRow = new byte[step];
            mouseButton = new byte[step];
            status = new byte[step];
        }

        /// <summary>
        /// Leaves every array null and step at 0; Clone builds its copy from this constructor.
        /// </summary>
        public ProgKey()
        {

        }

        /// <summary>
        /// Copies the header fields and, when step is above zero, gives the copy its own arrays, so
        /// editing a step in the copy does not affect the source. upCnt and downCnt are not copied
        /// and stay 0 in the result.
        /// </summary>
        public ProgKey Clone()
        {
            ProgKey p = new ProgKey();
            p.step = this.step;
            p.isRoll = this.isRoll;
            p.rollDelay = this.rollDelay;
            // With step at 0, the arrays are left null in the copy. With step above 0, each source
            // array must be non-null, or Clone throws NullReferenceException.
            if (this.step > 0)
            {
                p.interval = (uint[])this.interval.Clone();
                p.type = (byte[])this.type.Clone();
                p.keyCol = (byte[])this.keyCol.Clone();
                p.keyRow = (byte[])this.keyRow.Clone();
                p.mouseButton = (byte[])this.mouseButton.Clone();
                p.status = (byte[])this.status.Clone();
            }
            return p;
        }
    }

    /// <summary>
    /// A media action described by two bytes whose meaning is decided by the code that reads them.
    /// </summary>
    [System.Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;

        public MediaKey Clone()
        {
            MediaKey p = new MediaKey {
                index = this.index,
                data  = this.data
                };

            return p;
        }
        public MediaKey(byte index, byte data)
        {
            this.index = index;
            this.data = data;
        }

        /// <summary>
        /// The parameterless constructor starts with index 1 and data 0, not all zeros.
        /// </summary>
        public MediaKey()
        {
            index = 0x01;
            data = 0x00;
        }
    }

    /// <summary>
    /// One cell of the key grid. The constructor leaves mod, prog and media null, so code that
    /// reads a payload must assign it first or check for null.
    /// </summary>
    [System.Serializable]
    public class Key
    {
        public byte mode;
        public byte locked;
        /// <summary>
        /// Three separate payload references; nothing here enforces that only the one matching mode
        /// is set.
        /// </summary>
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        public Key()
        {

        }

    }

    /// <summary>
    /// The whole keyboard's settings as a two-dimensional grid of Key cells, addressed [row,
    /// column].
    /// </summary>
    [System.Serializable]
    public class FullKeyProg
    {
        /// <summary>Key.locked: 0 unlocked, 1 locked.</summary>
        public enum LockState : byte
        {
            UnLocked = 0,
            Locked = 1
        }

        public UInt32 uid;
        public UInt32 allStep;
        /// <summary>
        /// Indexed [row, column]; both constructors fill every cell with a new Key, so cells are
        /// never null right after construction.
        /// </summary>
        public Key[,] key;

        /// <summary>
        /// A fixed 6-by-18 grid, giving valid columns 0 to 17.
        /// </summary>
        public FullKeyProg()
        {
            key = new Key[6, 18];

            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 18; j++)
                {
                    key[i, j] = new Key();
                }
            }
        }

        /// <summary>
        /// Sizes the grid from the arguments; a zero count in either dimension gives an empty grid
        /// with no cells.
        /// </summary>
        public FullKeyProg(byte row_cnt, byte col_cnt)
        {
            key = new Key[row_cnt, col_cnt];

            for (int i = 0; i < row_cnt; i++)
            {
                for (int j = 0; j < col_cnt; j++)
                {
                    key[i, j] = new Key();
                }
            }
        }
    }

    /// <summary>
    /// A string holder whose Text setter notifies PropertyChanged subscribers, such as a data
    /// binding.
    /// </summary>
    public class TrigText
    {
        ///<summary>
        /// Raised when a property on this object has a new value.
        ///</summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        ///<summary>
        /// This method raises the PropertyChanged event with a provided property name.
        ///</summary>
        ///<param name="propertyName">The name of the property that has a new value.</param>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed after the null check is
            // still called once, instead of the call failing on null.
            var Changed = PropertyChanged;
            if (Changed != null)
            {
                Changed(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Sets the backing field directly, so constructing the object raises no PropertyChanged
        /// event.
        /// </summary>
        public TrigText(string s)
        {
            _text = s;
        }

        string _text;

        public string Text
        {
            get { return _text; }
            // Raises the event on every assignment, even when the new value equals the old one.
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }
    }
}
