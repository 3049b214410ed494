/*
 * Maps Windows virtual-key codes to positions in a six-row application key matrix. It also gives
 * text labels for those positions, for mouse actions and for media codes, and defines serializable
 * records for each key's programmed settings. A virtual-key code indexes VK_TO_INDEX to get a
 * {row, column} pair, where 255 means no key. EnterDetected can then override that pair, and
 * IsPhyKey tests whether it lies in the first 15 columns. ModKey, ProgKey and MediaKey each hold
 * one kind of setting, Key bundles one of each, and FullKeyProg lays Keys out in a grid, 6 by 15
 * by default. TrigText raises PropertyChanged whenever its Text is set.
 */
using System;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// Only static tables and helpers live here. VK_TO_INDEX has one entry per virtual-key code
    /// from 0x00 to 0xDE, so indexing with a larger code throws IndexOutOfRangeException. Its row
    /// values run 0 to 5 and its column values 0 to 19, which fit keyStr's 6 by 20 layout. For
    /// example, code 0x1B gives {0, 0} and code 0x24 gives {1, 19}.
    /// </summary>
    public class KeyList
    {
        //虚拟键值 -> 应用程序矩阵
        public static readonly byte[,] VK_TO_INDEX = new byte[,] {
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            { 255, 255 },
            { 255, 255 },

            { 255, 255 },
            //0x08      BACK
            { 1, 13 },

            //0x09      TAB
            { 2, 0 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            //0x0D      RETURN
            { 3, 13 },

            { 255, 255 },
            { 255, 255 },


            { 255, 255 },

            { 255, 255 },

            { 255, 255 },


            //0x13      PAUSE
            { 0, 17 },

            //0x14      CAPITAL
            { 3, 0 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            { 255, 255 },

            //0x01B     ESCAPE
            { 0, 0 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            //0x20      SPACE
            { 5, 5 },
            //0x21      PRIOR
            { 2, 14 },
            //0x22      NEXT
            { 2, 15 },
            //0x23      END
            { 2, 19 },
            //0x24      HOME
            { 1, 19 },

            //0x25      LEFT
            { 5, 12 },
            //0x26      UP
            { 4, 13 },
            //0x27      RIGHT
            { 5, 14 },
            //0x28      DOWN
            { 5, 13 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            //0x2C      SNAPSHOT
            { 0, 15 },

            //0x2D      INSERT
            { 0, 18 },
            //0x2E      DELETE
            { 1, 14 },


            { 255, 255 },

            //0x30      0
            { 1, 10 },
            //0x31      1
            { 1, 1 },
            //0x32      2
            { 1, 2 },
            //0x33      3
            { 1, 3 },
            //0x34      4
            { 1, 4 },
            //0x35      5
            { 1, 5 },
            //0x36      6
            { 1, 6 },
            //0x37      7
            { 1, 7 },
            //0x38      8
            { 1, 8 },
            //0x39      9
            { 1, 9 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            //0x41      A
            { 3, 1 },
            //0x42      B
            { 4, 5 },
            //0x43      C
            { 4, 3 },
            //0x44      D
            { 3, 3 },
            //0x45      E
            { 2, 3 },
            //0x46      F
            { 3, 4 },
            //0x47      G
            { 3, 5 },
            //0x48      H
            { 3, 6 },
            //0x49      I
            { 2, 8 },
            //0x4A      J
            { 3, 7 },
            //0x4B      K
            { 3, 8 },
            //0x4C      L
            { 3, 9 },
            //0x4D      M
            { 4, 7 },
            //0x4E      N
            { 4, 6 },
            //0x4F      O
            { 2, 9 },
            //0x50      P
            { 2, 10 },
            //0x51      Q
            { 2, 1 },
            //0x52      R
            { 2, 4 },
            //0x53      S
            { 3, 2 },
            //0x54      T
            { 2, 5 },
            //0x55      U
            { 2, 7 },
            //0x56      V
            { 4, 4 },
            //0x57      W
            { 2, 2 },
            //0x58      X
            { 4, 2 },
            //0x59      Y
            { 2, 6 },
            //0x5A      Z
            { 4, 1 },

            //0x5B      LWIN
            { 5, 1 },
            { 255, 255 },


            //0x5D      APPS
            { 3, 19 },
            { 255, 255 },
            { 255, 255 },

            //0x60      NUMPAD0
            { 5, 15 },
            //0x61      NUMPAD1
            { 4, 15 },
            //0x62      NUMPAD2
            { 4, 16 },
            //0x63      NUMPAD3
            { 4, 17 },
            //0x64      NUMPAD4
            { 3, 15 },
            //0x65      NUMPAD5
            { 3, 16 },
            //0x66      NUMPAD6
            { 3, 17 },
            //0x67      NUMPAD7
            { 2, 15 },
            //0x68      NUMPAD8
            { 2, 16 },
            //0x69      NUMPAD9
            { 2, 17 },

            //0x6A      MULTIPLY
            { 1, 17 },
            //0x6B      ADD
            { 2, 18 },
            //0x6C      SEPARATOR
            { 4, 18 },
            //0x6D      SUBTRACT
            { 1, 18 },
            //0x6E      DECIMAL
            { 5, 17 },
            //0x6F      DIVIDE
            { 1, 16 },

            //0x70      F1
            { 0, 2 },
            //0x71      F2
            { 0, 3 },
            //0x72      F3
            { 0, 4 },
            //0x73      F4
            { 0, 5 },
            //0x74      F5
            { 0, 6 },
            //0x75      F6
            { 0, 7 },
            //0x76      F7
            { 0, 8 },
            //0x77      F8
            { 0, 9 },
            //0x78      F9
            { 0, 10 },
            //0x79      F10
            { 0, 11 },
            //0x7A      F11
            { 0, 12 },
            //0x7B      F12
            { 0, 13 },
            //0x7C      F13
            { 255,255 },
            //0x7D      F14
            { 255,255 },
            //0x7E      F15
            { 255,255 },
            //0x7F      F16
            { 255,255 },
            //0x80      F17
            { 255,255 },
            //0x81      F18
            { 255,255 },
            //0x82      F19
            { 255,255 },
            //0x83      F20
            { 255,255 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            { 255,255 },
            { 255,255 },

            //0x90      NUMLOCK
            { 1, 15 },
            //0x91      SCROLL
            { 0, 16 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },


            //0xA0      LSHIFT
            { 4, 0 },
            //0xA1      RSHIFT
            { 4, 12 },
            //0xA2      LCONTROL
            { 5, 0 },
            //0xA3      RCONTROL
            { 5, 13 },
            //0xA4      LMENU
            { 5, 2 },
            //0xA5      RMENU
            { 5, 10 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            //0xBA      OEM_1
            { 3, 10 },
            //0xBB      OEM_PLUS
            { 1, 12 },
            //0xBC      OEM_COMMA
            { 4, 8 },
            //0xBD      OEM_MINUS
            { 1, 11 },
            //0xBE      OEM_PERIOD
            { 4, 9 },
            //0xBF      OEM_2
            { 4, 10 },
            //0xC0      OEM_3
            { 1, 0 },

            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },
            { 255, 255 },

            //0xDB      OEM_4(LSQBRACKET)
            { 2, 11 },
            //0xDC      OEM_5(BACKSLASH)
            { 2, 13 },
            //0xDD      OEM_6(RSQBRACKET)
            { 2, 12 },
            //0xDE      OEM_7
            { 3, 11 },

        };

        //应用程序矩阵 -> 描述
        public static readonly String[,] keyStr = {
            {"全",    "",     "Esc",  "F1",   "F2",   "F3",   "F4",   "F5",   "F6",   "F7",   "F8",   "F9",   "F10",    "F11",    "",   "关机",   "设置",   "图片",   "文字",    "未编程按键"},
            { "`",      "Tab",  "Q",    "2",    "R",    "3",    "E",    "4",    "W",    "5",    "T",    "7",    "I","9",    "右", "6",    "Y",    "8","U",    "O"    },
            { "CapsL",      "A",    "S",    "D",    "F",    "X","C",    "B",    "V",    "N",    "M","J",    "K",    "L",    ";",    "'",  "空格",    "/","右Alt","?"    },
            { "左Shift",      "Z",    "左Wind",    "左Ctrl",    "左Alt","<",   ">" , "[Fn]","Enter","右Shift", "上",  "左",   "右",   "右Ctrl",    "下","Del",    "Ins",    "Home",    "",     "End"},
            {"1",   "2",     "3",   "4",    "5",   "6","7",    "8",   "9","10","Numlk", "",    "NP*",  "NP-",   "",    "NPEnt",  "NP1",   "NP2",    "NP3", ""    },
            { "NP0", "NP.", "左滑轮↑","","","左滑轮↓","","","",    "鼠标↑", "鼠标↓", "鼠标←", "鼠标→", "","", "", "", "", "", ""},
        };

        /// <summary>
        /// Holds 11 labels indexed 0 to 10: entries 1, 2, 4 and 7 to 10 carry text, and the rest
        /// are empty strings.
        /// </summary>
        public static readonly String[] mouseStr = {
            "",
            "静止",   //01
            "处理",   //02
            "",     //03
            "滚动", //04
            "",
            "",
            "鼠标上",    //leftup
            "鼠标下",   //leftdn
            "鼠标左",   //leftt
            "鼠标右"       //leftr
            };
        /// <summary>
        /// These indexes are public and writable, not const. They must stay in step with mouseStr,
        /// where 7 to 10 are the movement labels.
        /// </summary>
        /// <summary>A VK_TO_INDEX entry with no key, and the mask of a virtual key code.</summary>
        public const Byte BYTEMAX = 0xFF;
        public static Byte WHEEL_UP_INDEX = 5;
        public static Byte WHEEL_DOWN_INDEX = 6;
        public static Byte MOUSE_UP_INDEX = 7;
        public static Byte MOUSE_DOWN_INDEX = 8;
        public static Byte MOUSE_LEFT_INDEX = 9;
        public static Byte MOUSE_RIGHT_INDEX = 10;


        /// <summary>
        /// Two rows of eight labels indexed [row, column]; the empty strings in the second row are
        /// positions with no label.
        /// </summary>
        public static readonly String[,] mediaStr = {
            { "云摇", "屏顶", "分镜", "补帧", "蜜恋", "全息", "多播", "碰壁"},
            { "", "大吊", "小吊", "抢附", "", "", "", ""}
        };

        /// <summary>
        /// Fifteen distinct values, each a single set bit (2048 is bit 11, 1 is bit 0), so any of
        /// them can be ORed together or tested against a mask without overlap. The field is not
        /// readonly, so the array itself can be swapped out at run time.
        /// </summary>
        public static UInt32[] ScanValueList = {
            2048, 512, 536870912, 64, 8, 32, 4096, 1024, 1, 4, 16, 262144, 524288, 33554432, 8192
        };


        /// <summary>
        /// Rewrites the position only when the low byte of vkCode is 0x0D and bits 8 to 11 hold
        /// exactly 0x1, and bits above 11 are ignored. In every other case row and col keep the
        /// values passed in. Example: 0x10D sets (4, 18), 0x30D leaves it unchanged, and 0x0D keeps
        /// whatever the caller looked up, such as {3, 13} from VK_TO_INDEX.
        /// </summary>
        public static void EnterDetected(int vkCode, ref Byte row, ref Byte col)
        {
            if (((vkCode & 0xFF) == 0x0d) && ((vkCode & 0xF00) == 0x100))
            {
                // (4, 18) is also the pair VK_TO_INDEX gives code 0x6C, so both inputs land on the
                // same matrix position.
                row = 4;
                col = 18;
            }
        }

        /// <summary>
        /// Returns true only when neither coordinate is the 255 no-key marker and the column is 14
        /// or less; the row is compared only against 255. Example: ESCAPE's {0, 0} gives true,
        /// HOME's {1, 19} gives false, and any {255, 255} entry gives false. Columns 0 to 14 match
        /// the column range of a default FullKeyProg grid.
        /// </summary>
        public static Boolean IsPhyKey(Byte appRow, Byte appCol)
        {
            if (appCol != 255 && appRow != 255)
            {
                if (appCol <= 14) return true;
            }
            return false;
        }

        public static void AppToPhyIndex(ref Byte appRow, ref Byte appCol)
        {
           
        }

        public static void PhyToAppIndex(ref Byte appRow, ref Byte appCol)
        {
      
        }
    }

    /// <summary>
    /// [Serializable] makes every field part of the runtime serialized form, so renaming or
    /// retyping a field changes what gets written and read back.
    /// </summary>
    [Serializable]
    public class ModKey
    {
        public Byte type;

        public Byte keyCol;
        public Byte keyRow;
        public Byte mouseButton;

        public UInt16 mouseX;
        public UInt16 mouseY;
        public Byte mouseWheel;

        public Byte mode;
        public UInt16 interval;

        /// <summary>
        /// Copies all nine fields, and since each is a value type the copy shares nothing with the
        /// original.
        /// </summary>
        public ModKey Clone()
        {
            return new ModKey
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
        }
    }


    /// <summary>
    /// When built through ProgKey(UInt16), the six arrays are parallel: index i of each one belongs
    /// to the same step.
    /// </summary>
    [Serializable()]
    public class ProgKey
    {
        /// <summary>
        /// The constructors here do not check this bound, so ProgKey(1000) still allocates
        /// 1000-element arrays.
        /// </summary>
        public const int MAX_PROG_STEP = 600;

        /// <summary>
        /// Allocates all six arrays at length step, zero-filled. The parameter shadows the step
        /// field, so that field stays 0 until a caller sets it, and with step 0 every array is
        /// empty rather than null.
        /// </summary>
        public ProgKey(UInt16 step)
        {
            interval = new UInt32[step];
            type = new Byte[step];
            keyCol = new Byte[step];
            keyRow = new Byte[step];
            mouseButton = new Byte[step];
            status = new Byte[step];
        }
        /// <summary>
        /// Leaves all six arrays null, which Clone tolerates only while step is 0.
        /// </summary>
        public ProgKey()
        {
           
        }


        public UInt16 step;
        public Byte isRoll;

        public Byte isComboMode;
        public UInt16 rollDelay;
       

        public UInt32[] interval;
        public Byte[] type;
        public Byte[] keyCol;
        public Byte[] keyRow;
        public Byte[] mouseButton;
        public Byte[] status;

        /// <summary>
        /// Clone does not copy upCnt or downCnt, so a clone starts with both at 0.
        /// </summary>
        public Int32 upCnt=0;
        public Int32 downCnt=0;

        /// <summary>
        /// Copies the four scalar settings and, when step is above 0, gives the copy its own arrays
        /// through Array.Clone. Arrays are copied whole, not trimmed to step: a ProgKey(10) with
        /// step 3 yields ten-element copies. With step 0 the copy's arrays stay null even if the
        /// source has them. With step above 0, any null source array makes this throw
        /// NullReferenceException.
        /// </summary>
        public ProgKey Clone()
        {
            ProgKey newPog = new ProgKey();

            newPog.step = this.step;
            newPog.isRoll = this.isRoll;
            newPog.isComboMode = this.isComboMode;
            newPog.rollDelay = this.rollDelay;

            if (this.step > 0)
            {
                newPog.interval = (UInt32[])this.interval.Clone();
                newPog.type = (Byte[])this.type.Clone();
                newPog.keyCol = (Byte[])this.keyCol.Clone();
                newPog.keyRow = (Byte[])this.keyRow.Clone();
                newPog.mouseButton = (Byte[])this.mouseButton.Clone();
                newPog.status = (Byte[])this.status.Clone();
            }

            return newPog;
        }
    }

    [Serializable()]
    public class MediaKey
    {
        public Byte index;
        public Byte data;

        public MediaKey Clone()
        {
            return new MediaKey { index = this.index, data = this.data };
        }

        public MediaKey(Byte index, Byte data)
        {
            this.index = index;
            this.data = data;
        }

        /// <summary>
        /// A default MediaKey starts with index 1, not 0, and data 0.
        /// </summary>
        public MediaKey()
        {
            index = 1;
            data = 0;
        }


    }


    [Serializable()]
    public class Key
    {
        public Byte mode;
        public Byte locked;

        public ModKey mod;
        public ProgKey prog;

        public MediaKey media; //媒体键值

        /// <summary>
        /// Leaves mod, prog and media null, so callers must assign them before reading their
        /// fields.
        /// </summary>
        public Key()
        {
        }
    }

    [Serializable()]
    public class FullKeyProg
    {
        public UInt32 uid;
        public UInt32 allStep;

        /// <summary>
        /// Indexed [row, column].
        /// </summary>
        public Key[,] key;

        /// <summary>
        /// Fills every cell of the 6 by 15 grid with a fresh Key, so no cell is null, though each
        /// Key's mod, prog and media still are.
        /// </summary>
        public FullKeyProg()
        {
            key = new Key[6, 15];
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    key[i, j] = new Key();
                }
            }
        }

        /// <summary>
        /// Fills a grid of the caller's size the same way. Both counts are Bytes, so the grid is at
        /// most 255 by 255, and a zero count gives an array with no cells.
        /// </summary>
        public FullKeyProg(Byte row_cnt,Byte col_cnt)
        {
            key = new Key[row_cnt, col_cnt];
            for (int i = 0; i < row_cnt; i++)
            {
                for (int j = 0; j < col_cnt; j++)
                {
                    key[i,j] = new Key();
                }
            }
        }
    }

    public class TrigText
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when a handler is attached and does nothing
        /// otherwise. Being protected internal virtual, a subclass can override it to change or
        /// suppress the notification.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public TrigText(String s)
        {
            text = s;
        }

        String text;

        public String Text
        {
            get
            {
                return text;
            }

            // Fires on every assignment, even when value equals the current text, and only after
            // the field is updated, so handlers read the new value.
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

    }
}
