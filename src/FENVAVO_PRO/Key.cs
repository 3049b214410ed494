/*
 * Models a keyboard and mouse remapping setup laid out as a grid of rows and columns. KeyList
 * holds static lookup data: a byte table indexed by code, a name grid read as keyStr[row, col],
 * and mouse button names indexed by button number, plus a helper that overrides the row and column
 * for one encoded Enter value. FullKeyProg holds a 6 by 18 grid of Key objects; each Key can carry
 * a single-action ModKey or a multi-step ProgKey sequence. ProgStep wraps one step of a ProgKey
 * for data binding. It reads display names from KeyList and writes edited intervals straight back
 * into the shared ProgKey arrays.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;


namespace RenraDex.Keyboard.FENVAVO_PRO
{
    /// <summary>
    /// 按键列表
    /// </summary>
    public class KeyList
    {
        /// <summary>
        /// 对应关联按键列表
        /// </summary>
         public static readonly byte[,] VK_TO_INDEX = {         
                {0xff, 0xff},//0
                {0xff, 0xff},//1
                {0xff, 0xff},//2
                {0xff, 0xff},//3
                {0xff, 0xff},//4
                {0xff, 0xff},//5
                {0xff, 0xff},//6
                {0xff, 0xff},//7
                {1,  13},//8
                {2,   0},//9
                {0xff, 0xff},//a
                {0xff, 0xff},//b
                {0xff, 0xff},//c
                {3,  13},//d
                {0xff, 0xff},//e
                {0xff, 0xff},//f
                {0xff, 0xff},//10
                {0xff, 0xff},//11
                {0xff, 0xff},//12
                {2,  18},//13
                {3,   0},//14
                {0xff, 0xff},//15
                {0xff, 0xff},//16
                {0xff, 0xff},//17
                {0xff, 0xff},//18
                {0xff, 0xff},//19
                {0xff, 0xff},//1a
                {0,   0},//1b
                {0xff, 0xff},//1c
                {0xff, 0xff},//1d
                {0xff, 0xff},//1e
                {0xff, 0xff},//1f
                {5,   5},//20
                {0,  16},//21
                {0,  17},//22
                {4,  18},//23
                {3,  18},//24
                {5,  12},//25
                {4,  13},//26
                {5,  14},//27
                {5,  13},//28
                {0xff, 0xff},//29
                {0xff, 0xff},//2a
                {0xff, 0xff},//2b
                {0,  18},//2c
                {0,  15},//2d
                {0,  14},//2e
                {0xff, 0xff},//2f
                {1,  10},//30
                {1,  1},//31
                {1,  2},//32
                {1,  3},//33
                {1,  4},//34
                {1,  5},//35
                {1,  6},//36
                {1,  7},//37
                {1,  8},//38
                {1,  9},//39
                {0xff, 0xff},//3a
                {0xff, 0xff},//3b
                {0xff, 0xff},//3c
                {0xff, 0xff},//3d
                {0xff, 0xff},//3e
                {0xff, 0xff},//3f
                {0xff, 0xff},//40
                {3,   1},//41
                {4,   5},//42
                {4,   3},//43
                {3,   3},//44
                {2,   3},//45
                {3,   4},//46
                {3,   5},//47
                {3,   6},//48
                {2,   8},//49
                {3,   7},//4a
                {3,   8},//4b
                {3,   9},//4c
                {4,   7},//4d
                {4,   6},//4e
                {2,   9},//4f
                {2,  10},//50
                {2,   1},//51
                {2,   4},//52
                {3,   2},//53
                {2,   5},//54
                {2,   7},//55
                {4,   4},//56
                {2,   2},//57
                {4,   2},//58
                {2,   6},//59
                {4,   1},//5a
                {5,   1},//5b
                {0xff, 0xff},//5c
                {5,  18},//5d
                {0xff, 0xff},//5e
                {0xff, 0xff},//5f
                {5,  15},//60
                {4,  14},//61
                {4,  15},//62
                {4,  16},//63
                {3,  14},//64
                {3,  15},//65
                {3,  16},//66
                {2,  14},//67
                {2,  15},//68
                {2,  16},//69
                {1,  16},//6a
                {2,  17},//6b
                {4,  17},//6c
                {1,  17},//6d
                {5,  16},//6e
                {1,  15},//6f
                {0,   2},//70
                {0,   3},//71
                {0,   4},//72
                {0,   5},//73
                {0,   6},//74
                {0,   7},//75
                {0,   8},//76
                {0,   9},//77
                {0,  10},//78
                {0,  11},//79
                {0,  12},//7a
                {0,  13},//7b
                {0xff, 0xff},//7c
                {0xff, 0xff},//7d
                {0xff, 0xff},//7e
                {0xff, 0xff},//7f
                {0xff, 0xff},//80
                {0xff, 0xff},//81
                {0xff, 0xff},//82
                {0xff, 0xff},//83
                {0xff, 0xff},//84
                {0xff, 0xff},//85
                {0xff, 0xff},//86
                {0xff, 0xff},//87
                {0xff, 0xff},//88
                {0xff, 0xff},//89
                {0xff, 0xff},//8a
                {0xff, 0xff},//8b
                {0xff, 0xff},//8c
                {0xff, 0xff},//8d
                {0xff, 0xff},//8e
                {0xff, 0xff},//8f
                {1,  14},//90
                {1,  18},//91
                {0xff, 0xff},//92
                {0xff, 0xff},//93
                {0xff, 0xff},//94
                {0xff, 0xff},//95
                {0xff, 0xff},//96
                {0xff, 0xff},//97
                {0xff, 0xff},//98
                {0xff, 0xff},//99
                {0xff, 0xff},//9a
                {0xff, 0xff},//9b
                {0xff, 0xff},//9c
                {0xff, 0xff},//9d
                {0xff, 0xff},//9e
                {0xff, 0xff},//9f
                {4,   0},//a0
                {4,  12},//a1
                {5,   0},//a2
                {5,  10},//a3
                {5,   2},//a4
                {5,   9},//a5
                {0xff, 0xff},//a6
                {0xff, 0xff},//a7
                {0xff, 0xff},//a8
                {0xff, 0xff},//a9
                {0xff, 0xff},//aa
                {0xff, 0xff},//ab
                {0xff, 0xff},//ac
                {0xff, 0xff},//ad
                {0xff, 0xff},//ae
                {0xff, 0xff},//af
                {0xff, 0xff},//b0
                {0xff, 0xff},//b1
                {0xff, 0xff},//b2
                {0xff, 0xff},//b3
                {0xff, 0xff},//b4
                {0xff, 0xff},//b5
                {0xff, 0xff},//b6
                {0xff, 0xff},//b7
                {0xff, 0xff},//b8
                {0xff, 0xff},//b9
                {3,  10},//ba
                {1,  12},//bb
                {4,   8},//bc
                {1,  11},//bd
                {4,   9},//be
                {4,  10},//bf
                {1,   0},//c0
                {0xff, 0xff},//c1
                {0xff, 0xff},//c2
                {0xff, 0xff},//c3
                {0xff, 0xff},//c4
                {0xff, 0xff},//c5
                {0xff, 0xff},//c6
                {0xff, 0xff},//c7
                {0xff, 0xff},//c8
                {0xff, 0xff},//c9
                {0xff, 0xff},//ca
                {0xff, 0xff},//cb
                {0xff, 0xff},//cc
                {0xff, 0xff},//cd
                {0xff, 0xff},//ce
                {0xff, 0xff},//cf
                {0xff, 0xff},//d0
                {0xff, 0xff},//d1
                {0xff, 0xff},//d2
                {0xff, 0xff},//d3
                {0xff, 0xff},//d4
                {0xff, 0xff},//d5
                {0xff, 0xff},//d6
                {0xff, 0xff},//d7
                {0xff, 0xff},//d8
                {0xff, 0xff},//d9
                {0xff, 0xff},//da
                {2,  11},//db
                {2,  13},//dc
                {2,  12},//dd
                {3,  11},//de
                {0xff, 0xff},//df
                {0xff, 0xff}//e0
            };

        
        /// <summary>
        /// 按键名称
        /// </summary>
        public static readonly string[,] keyStr = {
            {"","ESC",  "1!",   "2@",   "3#",   "4$",   "5%",   "6^",      "7&",   "8*",    "9(",   "0)",  "-_",      "=+",   "BACKSPACE", "","",
            "",      ""},
            { "TAB",    "Q",    "W",    "E",    "R",    "T",    "Y",         "U",    "I",    "O",    "P",    "\\|",      "[{",    "]}",           "",
            "",      "",     "",      ""},
            { "CAPS",     "A",      "S",      "D",     "F",     "G",    "H",        "J ",   "K ",   "L ",   ";:",  "' \"",     "ENTER",           "",     "",
            "",      "",     "",      ""},
            { "LSHIFT",     "Z ",     "X ",     "C ",    "V ",    "B ",    "N ",         "M ",   ", <",  ". >",     "/ ?",   "",        "RSHIFT",       "",     "",
            "▲ ",     "",     "",     ""},
            { "LCTRL",  "LGUI", "LALT",    "",    "",     "",    "SPACE",        "","",      "RALT",   "RGUI", "MENU",  "RCTRL",     "", "",          "◀",
            "▼ ",     "▶ ",     ""},
               { "",        "", "",    "",    "" ,    "",    "NUM_0", "NUM_.",    "",      "",      "",      "",      "",      "",             "",   "",
"",      "",      ""},
            };

        /// <summary>
        /// 鼠标按键名称
        /// </summary>
        public static readonly string[] mouseStr = {
            "","LBUTTON","RBUTTON","MBUTTON","","WHEEL_UP","WHEEL_DOWN","MOUSE_UP","MOUSE_DOWN","MOUSE_LEFT","MOUSE_RIGHT"
            };

        /// <summary>
        /// 鼠标滚轮顶上按键名称
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        /// <summary>
        /// Index into mouseStr; mouseStr[6] is "WHEEL_DOWN". Like the other index fields here it is
        /// static but not readonly, so any code can reassign it and change every later lookup.
        /// </summary>
        public static byte WHEEL_DOWN_INDEX = 6;
        /// <summary>
        /// 鼠标滚轮移动名称索引
        /// </summary>
        public static byte MOUSE_UP_INDEX = 7;
        /// <summary>
        /// Indices 7 to 10 line up with the "MOUSE_UP", "MOUSE_DOWN", "MOUSE_LEFT" and
        /// "MOUSE_RIGHT" entries of mouseStr, in that order.
        /// </summary>
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;

        /// <summary>
        /// 是否Enter键，特殊处理
        /// </summary>
        /// <param name="vkCode"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        public static void EnterDetected(int vkCode, ref byte row,ref byte col)
        {

            // Both tests must pass: the low byte must equal 0x0d and bits 8 to 11 must equal 1.
            // For example, 0x010D passes both, while 0x000D fails the second test and leaves row
            // and col as the caller passed them.
            if (((vkCode & 0xff) == 0x0d) && ((vkCode & 0x0f00) == 0x0100))
            {
                // Row and col are only written on a match, so the caller must already hold its
                // normal lookup result in them before calling.
                row = 4;
                col = 17;
            }
        }
    }

    /// <summary>
    /// Serializable lets formatters such as BinaryFormatter write out every field of a ModKey,
    /// including the fields it does not use for its type.
    /// </summary>
    [Serializable()]
    public class ModKey
    {
        /// <summary>
        /// 0:key 1:mouseButton
        /// </summary>
        public byte type;

        /// <summary>
        /// 对应键盘的列
        /// </summary>
        public byte keyCol;
        /// <summary>
        /// 对应键盘的行
        /// </summary>
        public byte keyRow;

        /// <summary>
        /// 鼠标按钮
        /// </summary>
        public byte mouseButton;

        /// <summary>
        /// 鼠标位置
        /// </summary>
        public ushort mouseX;
        /// <summary>
        /// Together with mouseX, holds a 16-bit position value for each axis.
        /// </summary>
        public ushort mouseY;

        /// <summary>
        /// 鼠标滚轮
        /// </summary>
        public byte mouseWheel;

        /// <summary>
        /// 阻塞及锁定状态 off=0,block=1,lock=3
        /// </summary>
        public byte mode;

        /// <summary>
        /// 间隔时间
        /// </summary>
        public ushort interval;

        /// <summary>
        /// Builds a new ModKey field by field. Every field is a value type, so the copy shares no
        /// state with the source.
        /// </summary>
        public ModKey Clone()
        {
            ModKey mk = new ModKey();
            mk.type = this.type;
            mk.keyCol = this.keyCol;
            mk.keyRow = this.keyRow;

            mk.mouseButton = this.mouseButton;
            mk.mouseX = this.mouseX;
            mk.mouseY = this.mouseY;
            mk.mouseWheel = this.mouseWheel;

            mk.mode = this.mode;
            mk.interval = this.interval;

            return mk;
        }
    }

    /// <summary>
    /// 按键映射
    /// </summary>
    [Serializable()]
    public class ProgKey
    {

        /// <summary>
        /// Fixed upper step count exposed as a compile-time constant; nothing in this class checks
        /// it against step.
        /// </summary>
        public const int MAX_PROG_STEP = 1000;

        /// <summary>
        /// Number of steps in the sequence. Clone uses it to decide whether to copy the arrays.
        /// </summary>
        public ushort step;
        public byte isRoll;
        public ushort rollDelay;
        public uint[] interval;
        /// <summary>
        /// The per-step arrays are parallel: index i in type, keyCol, keyRow, mouseButton, status
        /// and interval together describe step i.
        /// </summary>
        public byte[] type;//0:key 1:mouseButton
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        /// <summary>
        /// ProgStep.Status maps 1 to its "released" text and treats every other value as "pressed".
        /// </summary>
        public byte[] status;//0:被按下 1:松开

        /// <summary>
        /// 上压按键次数
        /// </summary>
        public int upCnt;
        /// <summary>
        /// 下压按键次数
        /// </summary>
        public int downCnt;

        /// <summary>
        /// Allocates every per-step array with the given length but leaves the step field at 0. The
        /// step field must be set separately, or Clone will treat the key as empty.
        /// </summary>
        public ProgKey(ushort step)
        {
            this.interval = new uint[step];
            this.type = new byte[step];
            this.keyCol = new byte[step];
            this.keyRow = new byte[step];
            this.mouseButton = new byte[step];
            this.status = new byte[step];
        }

        /// <summary>
        /// Parameterless form leaves every array null. Clone relies on it and then fills in the
        /// arrays itself.
        /// </summary>
        public ProgKey()
        {
        }

        /// <summary>
        /// 克隆一个新的ProgKey
        /// </summary>
        /// <returns></returns>
        public ProgKey Clone()
        {
            ProgKey targetPK = new ProgKey();
            targetPK.step = this.step;
            targetPK.isRoll = this.isRoll;
            targetPK.rollDelay = this.rollDelay;
            // When step is 0 the arrays are not copied and the clone's arrays stay null. The
            // arrays must be non-null whenever step is above 0, or the Clone calls throw.
            if (this.step > 0)
            {
                // Array.Clone makes a shallow copy, but the elements are value types, so editing
                // the clone does not change the source.
                targetPK.interval = (uint[])this.interval.Clone();
                targetPK.type = (byte[])this.type.Clone();
                targetPK.keyCol = (byte[])this.keyCol.Clone();
                targetPK.keyRow = (byte[])this.keyRow.Clone();
                targetPK.mouseButton = (byte[])this.mouseButton.Clone();
                targetPK.status = (byte[])this.status.Clone();
            }
            // upCnt and downCnt are not copied, so the returned ProgKey always starts with both at
            // 0.
            return targetPK;

        }

    }

    /// <summary>
    /// 表示为一个键值
    /// </summary>
    [Serializable()]
    public class Key
    {
        /// <summary>
        /// 0:非连发;1:强制;2:连发;default:0;注意无论任意键，都属于Key；存放状态，保存，进而点击该键功能有所区分
        /// </summary>
        public byte mode;
        /// <summary>
        /// 默认0(按键都没动过，保持原样);1锁定(无法修改);0未锁
        /// </summary>
        public byte locked;
        /// <summary>
        /// !null为功能键
        /// </summary>
        public ModKey mod;
        /// <summary>
        /// !null为宏键
        /// </summary>
        public ProgKey prog;
    }

    /// <summary>
    /// Top-level container for a full key layout. Being serializable, it can be saved and restored
    /// as one object graph.
    /// </summary>
    [Serializable()]
    public class FullKeyProg
    {
        /// 程序步骤数
        public uint allStep;
        /// <summary>
        /// Indexed as key[row, col] with rows 0 to 5 and columns 0 to 17.
        /// </summary>
        public Key[,] key;

        public FullKeyProg()
        {
            // Every slot is filled with a fresh Key, so no element of the grid is null. Each new
            // Key still has null mod and prog.
            this.key = new Key[6,18];//初始化按键空间
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 18; j++)
                {
                    this.key[i, j] = new Key();
                }
            }
        }
    }
    
    /// <summary>
    /// 宏编辑按键
    /// </summary>
    public class ProgStep : INotifyPropertyChanged
    {
        /// <summary>
        /// Held by reference, not copied. Writes made through Interval land in the caller's
        /// ProgKey, and changes made elsewhere show up on the next read.
        /// </summary>
        private ProgKey _pk;

        /// <summary>
        /// 按键索引
        /// </summary>
        private Int32 _curstep;

#region 5列参数

        /// <summary>
        /// One-based display number. It is set from the index in the constructor and is not tied to
        /// _curstep afterwards.
        /// </summary>
        private Int32 _step;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name. It does nothing when there are no
        /// subscribers.
        /// </summary>
        internal void OnPropertyChanged(String info)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(info)); }
        }

        /// <summary>
        /// curstep must be a valid index into pk's arrays; the property getters index with it
        /// directly and throw IndexOutOfRangeException otherwise.
        /// </summary>
        public ProgStep(ProgKey pk, Int32 curstep)
        {
            _pk = pk;
            _curstep = curstep;
            // Step 0 shows as 1, step 1 as 2, and so on.
            Step = _curstep + 1;

        }
        public Int32 Step
        {
            get { return _step; }
            // Assigning Step does not raise PropertyChanged, so bound views are not told of the
            // change.
            set { _step = value; }
        }
        /// <summary>
        /// Resolves the display name from the step's type. Type 0 reads keyStr[keyRow, keyCol], for
        /// example row 1, col 1 gives "Q". Type 1 reads mouseStr[mouseButton], for example 2 gives
        /// "RBUTTON". Any other type throws.
        /// </summary>
        public string Name
        {
            get
            {
                if (_pk.type[_curstep] == 0)
                {
                    // Row and column must stay within keyStr's 6 by 19 bounds, or the lookup
                    // throws.
                    return KeyList.keyStr[_pk.keyRow[_curstep], _pk.keyCol[_curstep]];
                }
                else if (_pk.type[_curstep] == 1)
                {
                    // mouseButton must be 0 to 10 to fall inside mouseStr.
                    return KeyList.mouseStr[_pk.mouseButton[_curstep]];
                }
                else throw new Exception("无match项");
            }
        }
        public String Status
        {
            get 
            {
                // Only 1 counts as released; 0 and any other value show as pressed.
                if (_pk.status[_curstep] == 1)
                {
                    return "弹起";
                }
                else { return "按下"; }    
            }
        }
        public string Interval
        {
            // Converted to a string for the binding layer. Interval values are stored unsigned, so
            // no negative text appears.
            get { return _pk.interval[_curstep].ToString(); }
            set {
                // Parses the text as a 16-bit unsigned number and widens it into the uint array.
                // Text such as "abc" throws FormatException, and "70000" throws OverflowException,
                // so the stored interval never changes on bad input.
                _pk.interval[_curstep] = System.Convert.ToUInt16(value);
                // Raises PropertyChanged with the literal name "wokao", so listeners receive that
                // string as the property name rather than "Interval".
                OnPropertyChanged("wokao");
            }
        }
#endregion

    }
     
}
