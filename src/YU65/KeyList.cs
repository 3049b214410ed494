/*
 * Lookup tables and serializable data types for keyboard keys. VK_TO_INDEX turns a code into a
 * row/column pair, with 0xff marking "no key", and keyStr, mouseStr and mediaStr supply labels by
 * position. The static helpers check those pairs and shift the row between two numberings that
 * differ by one. ModKey, ProgKey and MediaKey describe a key's assignment; Key bundles them, and
 * FullKeyProg lays Keys out in a grid. Each assignment type has a Clone that produces an
 * independent copy, and TrigText raises a change event whenever its text is set.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace RenraDex.Keyboard.YU65
{
#pragma warning disable 649

    public class KeyList
    {
        /// <summary>
        /// Each entry is a {row, column} pair, located by the position markers in the trailing
        /// comments; a {0xff, 0xff} pair stands for no position, which IsPhyKey rejects.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = {
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff},// 0x00
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x04
            { 1, 0x0d}, { 2, 0 }, { 0xff, 0xff}, { 0xff, 0xff},   // 0x08
            { 0xff, 0xff}, { 3, 13}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x0C
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 2, 15},  // 0x10
            { 3, 0 }, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x14
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 1, 0 },// 0x18
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x1C
            { 5, 6}, { 2, 14}, { 3, 14}, {2, 16},  // 0x20
            { 4, 14}, { 5, 12}, { 4, 13}, { 5, 14}, // 0x24
            { 5, 13}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff},  // 0x28
            { 0, 15}, { 0, 16}, { 1, 14}, // 0x2C
            {0xff, 0xff }, { 1, 10 },  // 0x2F
            { 1, 1}, { 1, 2}, { 1, 3}, { 1, 4}, { 1, 5}, { 1, 6},  // '1': 0x31 ~
            { 1, 7}, { 1, 8}, { 1, 9},  // '9': 0x39
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff},  // 0x3A
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 3, 1},  // 0x3E
            { 4, 6}, { 4, 4}, { 3, 3}, { 2, 3},// 0x42: 'A': 0x41 ~ 'Z': 0x5A
            { 3, 4}, { 3, 5}, { 3, 6}, { 2, 8},
            { 3, 7}, { 3, 8}, { 3, 9}, { 4, 8},
            { 4, 7}, { 2, 9}, { 2, 10},{2, 1 },
            { 2, 4}, { 3, 2}, { 2, 5}, { 2, 7},
            { 4, 5}, { 2, 2}, { 4, 3}, { 2, 6},
            { 4, 2}, { 5, 1}, { 0xff, 0xff}, { 5, 15},// 0x5A
            { 0xff, 0xff}, { 0xff, 0xff}, // 0x5E
            { 5, 17},  // 0x60: Number 0 (VK_NUMPAD0)
            { 4, 17}, { 4, 18}, { 4, 19}, // 0x61: Number 1 (VK_NUMPAD1):  2  3
            { 3, 17}, { 3, 18}, { 3, 19}, // 0x64: Number 4 (VK_NUMPAD4):  5  6
            { 2, 17}, { 2, 18}, { 2, 19}, // 0x67: Number 7 (VK_NUMPAD7):  8  9
            { 1, 19}, { 2, 20}, { 0xff, 0xff}, { 1, 20},  // 0x6A
            { 5, 19}, { 1, 18}, { 0, 2}, { 0, 3}, { 0, 4},
            { 0, 5}, { 0, 6}, { 0, 7}, { 0, 8}, { 0, 9},
            { 0, 10},{ 0, 11}, { 0, 12}, { 0, 13},
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x7C
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x80
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x84
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x88
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x8C

            { 1, 17}, { 1, 15}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x90
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x94
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x98
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0x9C

            //SHIFT, CTRL, ALT
            { 4, 0 }, { 4, 12}, { 5, 0 }, { 5, 16}, { 5, 2}, { 5, 10}, // 0xA0
            { 0xff, 0xff}, { 0xff, 0xff}, // 0xA6
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xA8
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xAC
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xB0
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xB4
            { 0xff, 0xff}, { 0xff, 0xff}, // 0xB8
            { 3, 10},  { 1, 12},  { 4, 9},  { 1, 11},  { 4, 10},  { 4, 11}, { 1, 16}, // 0xBA

            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xC1
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xC4
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xC8
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xCC
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xD0
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xD4
            { 0xff, 0xff}, { 0xff, 0xff}, { 0xff, 0xff}, // 0xD8
            { 2, 11}, { 2, 13}, { 2, 12}, { 3, 11}, };

        /// <summary>
        /// A 6 by 21 grid of labels indexed [row, column]; an empty string leaves that cell without
        /// a label, and the last row is entirely empty.
        /// </summary>
        public static readonly string[,] keyStr = {
            { "", "", "HOME", "PAGEUP", "DEL", "INSERT", "PAGEDOWN", "END", "ESC", "TAB", "", "F1", "F2", "", "F3", "F4", "", "", "", "", "" },
            { "~", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "+", "", "BACKSPACE", "", "", "", "", "", "" },
            { "'", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "]", "\\", "", "F5", "F6", "F7", "F8", "", "" },
            { "CAPSLOCK", "A", "S", "D", "F", "G", "H", "J", "K", "L", ";", "\"", "ENTER", "", "", "", "", "", "", "", "" },
            { "SHIFT", "", "Z", "X", "C", "V", "B", "N", "M", ",", ".", "/", "FUNC", "", "", "", "", "", "", "", "" },
            { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" } };

        /// <summary>
        /// Each index constant below names its slot in this array, for example WHEEL_UP_INDEX 5
        /// selects "MWUP" and MOUSE_RIGHT_INDEX 10 selects "MOVE RIGHT".
        /// </summary>
        public static readonly string[] mouseStr = { "", "UP", "DOWN", "", "RIGHT", "MWUP", "MWDN", "MOVE UP", "MOVE DOWN", "MOVE LEFT", "MOVE RIGHT" };
        /// <summary>
        /// These are mutable statics rather than constants, so a change here alters every lookup
        /// that uses them.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;


        /// <summary>
        /// Two rows of eight labels indexed [row, index]; the default MediaKey index of 1 falls on
        /// an entry in each row.
        /// </summary>
        public static readonly string[,] mediaStr = { {
            "DIGIT0", "DIGIT1", "DIGIT2", "DIGIT3", "DIGIT4", "DIGIT5", "DIGIT6", "DIGIT7" },
            { "", "VOLMINUS", "VOLPLUS", "MUTE", "", "", "", "" } };


        /// <summary>
        /// Holds fifteen values.
        /// </summary>
        public static uint[] ScanValueList = {
                0x00000200,
                0x00001000,
                0x00000800,
                0x00002000,
                0x00008000,
                
                0x00020000,
                0x00100000,
                0x00400000,

                0x00040000,
                0x00080000,
                0x02000000,

                0x00000008,
                0x00000400,
                0x00004000,

                0x20000000,


                };

        /// <summary>
        /// Only overwrites row and col when the code matches, so callers must set them beforehand.
        /// The low byte must be 0x0d and bits 8 to 11 must equal 1. For example, 0x10D gives row 4,
        /// column 0x14 (20), and 0x00D leaves both unchanged.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            // Bits 12 and up are ignored, so 0x110D also matches.
            if((vkCode & 0xff) == 0x0d && (vkCode & 0xf00) == 0x100)
            {
                row = 0x04;
                col = 0x14;
            }
           
        }

        /// <summary>
        /// Returns true only when neither index is 0xff, the row is at least 1 and the column is at
        /// most 14. For example, (1, 14) is true, while (0, 5) and (2, 15) are false.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            if (appCol != 0xff && appRow != 0xff)
            {
                if (appRow >= 0x01 && appCol <= 0x0e)
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Only the row shifts down by one, and the column passes through untouched. As byte
        /// arithmetic, a row of 0 wraps to 255 in an unchecked context.
        /// </summary>
        public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
        {
            appRow--;
        }

        /// <summary>
        /// Inverse of AppToPhyIndex, so a round trip restores the row. A row of 255 wraps to 0 in
        /// an unchecked context.
        /// </summary>
        public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
        {
            appRow++;
        }
    }

    [Serializable]
    public class ModKey
    {
        /// <summary>
        /// The type value decides which of the keyboard, mouse or media fields apply.
        /// </summary>
        public byte type;   // 0 = keyboard, 1 = mouse, 2 = media
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public UInt16 mouseX;
        public UInt16 mouseY;
        public byte mouseWheel;
        public byte mode;
        public UInt16 interval;
        /// <summary>
        /// All fields are value types, so the field-by-field copy shares nothing with the original.
        /// </summary>
        public ModKey Clone()
        {
            return new ModKey() { type = this.type, keyCol = this.keyCol, keyRow = this.keyRow,
                mouseButton = this.mouseButton,  mouseX = this.mouseX,  mouseY = this.mouseY,
                 mouseWheel = this.mouseWheel, mode = this.mode, interval = this.interval };
        }
    }

    [Serializable]
    public class ProgKey
    {
        /// <summary>
        /// 0x258 is 600 steps.
        /// </summary>
        public const int MAX_PROG_STEP = (0x258);
        /// <summary>
        /// Holds the number of entries in each of the parallel arrays below, which are all read at
        /// the same index per step.
        /// </summary>
        public UInt16 step;
        public byte isRoll;
        public byte isComboMode;
        public UInt16 rollDelay;
        public UInt32[] interval;
        public byte[] type;   // 0 = keyboard, 1 = mouse, 2 = media
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;

        /// <summary>
        /// Sizes the six per-step arrays to the given count, while the step field itself keeps its
        /// default of zero until assigned.
        /// </summary>
        public ProgKey(UInt16 step)
        {
            this.interval = new UInt32[step];
            this.type = new byte[step];
            this.keyCol = new byte[step];
            this.keyRow = new byte[step];
            this.mouseButton = new byte[step];
            this.status = new byte[step];
        }
        /// <summary>
        /// Leaves every array null and step at zero.
        /// </summary>
        public ProgKey()
        {
        }

        /// <summary>
        /// Clone does not copy upCnt and downCnt, so they start at zero in a copy.
        /// </summary>
        public int upCnt;
        public int downCnt;

        public ProgKey Clone()
        {
            ProgKey newKey = new ProgKey();

            newKey.step = this.step;
            newKey.isRoll = this.isRoll;
            newKey.isComboMode = this.isComboMode;
            newKey.rollDelay = this.rollDelay;
            // When step is 0 the arrays are not cloned, so the copy's arrays stay null even if the
            // source has allocated ones. When step is above 0, every array must be non-null or
            // Clone throws.
            if(this.step > 0)
            {
                // Array.Clone of value-type arrays yields independent storage, so edits to the
                // copy do not reach the source.
                newKey.interval = (UInt32[])this.interval.Clone();
                newKey.type = (byte[])this.type.Clone();
                newKey.keyCol = (byte[])this.keyCol.Clone();
                newKey.keyRow = (byte[])this.keyRow.Clone();
                newKey.mouseButton = (byte[])this.mouseButton.Clone();
                newKey.status = (byte[])this.status.Clone();
            }
            
            
            return newKey;
        }
    }

    [Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;

        public MediaKey Clone()
        {
            return new MediaKey() { index = this.index, data = this.data };
        }

        public MediaKey(byte index, byte data)
        {
            this.index = index;
            this.data = data;
        }
        /// <summary>
        /// The parameterless constructor starts at index 1 with data 0.
        /// </summary>
        public MediaKey()
        {
            this.index = 0x01;
            this.data = 0x00;
        }
    }

    [Serializable]
    public class Key
    {
        /// <summary>
        /// The mod, prog and media fields stay null until assigned, so readers must check the one
        /// that mode selects.
        /// </summary>
        public byte mode;
        public byte locked;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }

    [Serializable]
    public class FullKeyProg
    {
        public uint uid;
        public UInt32 allStep;
        /// <summary>
        /// Indexed [row, column], with every cell filled by the constructors, so no cell is null.
        /// </summary>
        public Key[,] key;
        /// <summary>
        /// Builds a fixed 5 by 15 grid in which each cell is a fresh Key with null sub-objects.
        /// </summary>
        public FullKeyProg()
        {
            key = new Key[5, 15];
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    key[i, j] = new Key();
                }
            }
        }
        /// <summary>
        /// Sizes the grid to the given counts; a zero count gives an empty grid with no cells.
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

    public class TrigText
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // The null check avoids a NullReferenceException when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _text;
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // The event fires on every assignment, even when the new text equals the old.
                _text = value;
                this.OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// The constructor writes the field directly, so no event is raised for the initial text.
        /// </summary>
        public TrigText(string s)
        {
            _text = s;
        }
    }





#pragma warning restore 649
}
