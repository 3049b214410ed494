using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.Pro96
{
    [Serializable]
    public class ProgKey
    {
        /// <summary>
        /// Upper bound on steps for one programmed key; the constructor below does not enforce it.
        /// </summary>
        public const int MAX_PROG_STEP = 600;
        public UInt16 step;
        public Byte isRoll;
        public UInt16 rollDelay;
        public UInt32[] interval;
        public Byte[] type;
        public Byte[] keyCol;
        public Byte[] keyRow;
        public Byte[] mouseButton;
        public Byte[] status;
        public Int32 upCnt;
        public Int32 downCnt;

        /// <summary>
        /// Sizes the six per-step arrays to the step count but leaves the step field at zero;
        /// callers must set step themselves or Clone will skip the arrays.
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
        /// Leaves every array null, so an instance made this way must have its arrays assigned
        /// before ProgStep reads them.
        /// </summary>
        public ProgKey() { }

        public ProgKey Clone()
        {
            ProgKey tempKey = new ProgKey
            {
                step = step,
                isRoll = isRoll,
                rollDelay = rollDelay
            };
            // With step at zero the clone keeps null arrays rather than copying, which also avoids
            // calling Clone on arrays that may be null.
            if (step > 0)
            {
                tempKey.interval = (UInt32[])interval.Clone();
                tempKey.type = (Byte[])type.Clone();
                tempKey.keyCol = (Byte[])keyCol.Clone();
                tempKey.keyRow = (Byte[])keyRow.Clone();
                tempKey.mouseButton = (Byte[])mouseButton.Clone();
                tempKey.status = (Byte[])status.Clone();
            }
            return tempKey;
        }
    }

    [Serializable]
    public class MediaKey
    {
        public Byte index;
        public Byte data;
        public Byte is_up_clear;

        public MediaKey Clone()
        {
            return new MediaKey
            {
                index = index,
                data = data,
                is_up_clear = is_up_clear,
            };
        }
    }

    [Serializable]
    public class Key
    {
        public Byte mode;                              //键盘按键当前模式
        public Byte locked;                            //此键是否被锁定
        public ModKey mod;                             //键盘宏编程模式的按键
        public ProgKey prog;                           //键盘直接编程的按键
        public MediaKey media;                         //媒体按键
    }

    /// <summary>
    /// Holds settings for the whole board as a 6 by 18 grid of keys, matching the row and column
    /// values of VK_TO_INDEX for physical keys.
    /// </summary>
    [Serializable]
    public class FullKeyProg
    {
        public uint allStep;
        public Key[,] key;

        public FullKeyProg()
        {
            key = new Key[6, 18];
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 18; j++)
                {
                    // Each Key starts with mod, prog and media null; they must be filled in before
                    // use.
                    key[i, j] = new Key();
                }
        }
    }

    /// <summary>
    /// One macro-mode action; Clone copies every field, so edits to the copy leave the original
    /// unchanged.
    /// </summary>
    [Serializable]
    public class ModKey
    {
        public byte type;
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;

        public ModKey Clone()
        {
            return new ModKey
            {
                type = type,
                keyCol = keyCol,
                keyRow = keyRow,
                mouseButton = mouseButton,
                mouseX = mouseX,
                mouseY = mouseY,
                mouseWheel = mouseWheel,
                mode = mode,
                interval = interval
            };
        }
    }

    /// <summary>
    /// Shows one step of a ProgKey for editing; reads and writes go straight to the shared arrays,
    /// so changes land in the ProgKey itself.
    /// </summary>
    public class ProgStep : INotifyPropertyChanged
    {
        //check step data change event.
        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private ProgKey progKey;
        private int curStep;
        private int step;

        public ProgStep(ProgKey pk, int curstep)
        {
            progKey = pk;
            curStep = curstep;
            // Display numbering starts at 1, while curStep stays zero-based for array access.
            Step = curStep + 1;
        }

        public int Step
        {
            get
            {
                return step;
            }

            set
            {
                step = value;
            }
        }


        public string Name
        {
            get
            {
                // Type 0 is a keyboard step looked up by row and col, and type 1 is a mouse step
                // looked up by button index; any other value throws.
                if (progKey.type[curStep] == 0x00)
                {
                    return KeyList.keyStr[progKey.keyRow[curStep], progKey.keyCol[curStep]];
                }
                else if (progKey.type[curStep] == 0x01)
                {
                    return KeyList.mouseStr[progKey.mouseButton[curStep]];
                }
                else
                {
                    throw new Exception("unknow key type.");
                }
            }
        }

        public string Status
        {
            get
            {
                // A status of 1 shows as pressed; every other value shows as released.
                if (progKey.status[curStep] == 0x01)
                    return "按下";
                return "弹起";
            }
        }

        public string Interval
        {
            get
            {
                return progKey.interval[curStep].ToString();
            }
            set
            {
                // Parsing goes through UInt16, so text above 65535 or text that is not a number
                // throws here, even though the stored array is UInt32.
                progKey.interval[curStep] = System.Convert.ToUInt16(value);
                OnPropertyChanged("Interval");
            }
        }
    }

    /// <summary>
    /// One MixEnter cell, the class form of ME_KeyStruct.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }

    /// <summary>
    /// Bytes 6..11 of a Prog key row (KEY_PROG_INDEX.KEY_STEP..KEY_ROLL_DELAY).
    /// </summary>
    public struct ProgKeyStruct
    {
        public UInt16 step;
        public byte isRoll;
        public byte nullA;
        public UInt16 rollDelay;
    }

    /// <summary>
    /// Bytes 6..9 of a Media key row (KEY_PROG_INDEX.MEIDA_*).
    /// </summary>
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        public byte nullA;
    }

    /// <summary>
    /// ME_INDEX.IS_ROLL..STEP of a custom MixEnter key, laid out as ME_Custom's fixed fields.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
    }

    /// <summary>
    /// ME_KEY.mode of a MixEnter cell: the values of ME_MODE_CMD.
    /// </summary>
    public enum MixEnter_KeyMode
    {
        Custom = ME_MODE_CMD.CUSTOM,
    }

    /// <summary>
    /// Key.mode: 0 a macro-mode (Mod) key, 1 a programmed (Prog) key, 2 a media key.
    /// </summary>
    public enum KeyMode : byte
    {
        multimedia = 2,
    }

    /// <summary>
    /// ME_Custom.status of a recorded step: 1 pressed, 0 released.
    /// </summary>
    public enum ME_Key_Status : byte
    {
        Up = 0,
        Down = 1,
    }

    /// <summary>
    /// The command values of the media page's buttons (MediaModeViewModel.PageCmd).
    /// </summary>
    public static class KeyDef
    {
        public const string MEDIA_KEY_PLAY_PAUSE_STR = "MEDIA_KEY_PLAY_PAUSE";
        public const string MEDIA_KEY_STOP_STR = "MEDIA_KEY_STOP";
        public const string MEDIA_KEY_PRE_STR = "MEDIA_KEY_PRE";
        public const string MEDIA_KEY_NEXT_STR = "MEDIA_KEY_NEXT";
        public const string MEDIA_KEY_VOLUME_STR = "MEDIA_KEY_VOLUME";
        public const string MEDIA_KEY_ASS_VOLUME_STR = "MEDIA_KEY_ASS_VOLUME";
        public const string MEDIA_KEY_MUIC_STR = "MEDIA_KEY_MUIC";
        public const string MEDIA_KEY_CALCULATION_STR = "MEDIA_KEY_CALCULATION";
        public const string MEDIA_KEY_SHUTDOWN_STR = "MEDIA_KEY_SHUTDOWN";
        public const string MEDIA_KEY_BACK_LIGHT_STR = "MEDIA_KEY_BACK_LIGHT";
        public const string MEDIA_KEY_LED_STR = "MEDIA_KEY_LED";
        public const string MEDIA_KEY_COLOR_STR = "MEDIA_KEY_COLOR";
    }

    /// <summary>
    /// Pro96's key table: 6 rows of 18 physical columns (a 96-key board: function row, number row
    /// with the keypad's top, letters and keypad, bottom row with the arrows and keypad 0).
    /// </summary>
    public class KeyList
    {
        /// <summary>
        /// The keypad Enter (extended bit 0x100) has its own matrix slot, row 4, col 17; VK_TO_INDEX
        /// gives both Enter keys the main Enter's.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            if ((vkCode & 0xFF) == 0x0D && (vkCode & 0xF00) == 0x100)
            {
                row = 4;
                col = 17;
            }
        }

        /// <summary>
        /// 0xFF in either coordinate marks a key with no matrix position.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            return appCol != 0xFF && appRow != 0xFF && appRow < 6 && appCol <= 17;
        }

        /// <summary>
        /// Indexed by virtual-key code, each pair is {row, col}; {255, 255} means the key has no
        /// position.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,]{
            {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  1,  13}, {  2,   0}, {255, 255}, {255, 255}, {255, 255}, {  3,  12}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, //  20
            {  3,   0}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  0,   0}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  5,   5}, {  0,  16}, {  0,  17}, {  0,  15}, {  0,  14}, {  5,  12}, {  4,  12}, {  5,  14}, //  40
            {  5,  13}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  0,  13}, {255, 255}, {  1,  10}, {  1,   1}, {  1,   2}, {  1,   3}, {  1,   4}, {  1,   5}, {  1,   6}, {  1,   7}, {  1,   8}, {  1,   9}, {255, 255}, {255, 255}, //  60
            {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  3,   1}, {  4,   5}, {  4,   3}, {  3,   3}, {  2,   3}, {  3,   4}, {  3,   5}, {  3,   6}, {  2,   8}, {  3,   7}, {  3,   8}, {  3,   9}, {  4,   7}, {  4,   6}, {  2,   9}, //  80
            {  2,  10}, {  2,   1}, {  2,   4}, {  3,   2}, {  2,   5}, {  2,   7}, {  4,   4}, {  2,   2}, {  4,   2}, {  2,   6}, {  4,   1}, {  5,   1}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  5,  15}, {  4,  14}, {  4,  15}, {  4,  16}, // 100
            {  3,  14}, {  3,  15}, {  3,  16}, {  2,  14}, {  2,  15}, {  2,  16}, {  1,  16}, {  2,  17}, {255, 255}, {  1,  17}, {  5,  16}, {  1,  15}, {  0,   1}, {  0,   2}, {  0,   3}, {  0,   4}, {  0,   5}, {  0,   6}, {  0,   7}, {  0,   8}, // 120
            {  0,   9}, {  0,  10}, {  0,  11}, {  0,  12}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, // 140
            {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  1,  14}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, // 160
            {  4,   0}, {  4,  11}, {  5,   0}, {  5,  11}, {  5,   2}, {  5,   9}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, // 180
            {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  3,  10}, {  1,  12}, {  4,   8}, {  1,  11}, {  4,   9}, {  4,  10}, {  1,   0}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, // 200
            {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {255, 255}, {  2,  11}, // 220
            {  2,  13}, {  2,  12}, {  3,  11}
        };

        /// <summary>
        /// Labels by [row, col], in step with VK_TO_INDEX.
        /// </summary>
        public static readonly string[,] keyStr = new string[,]{
            { "Esc", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10", "F11", "F12", "Del", "Home", "End", "PgUp", "PgDn" },
            { "`", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "=", "Backspace", "NumLock", "Num/", "Num*", "Num-" },
            { "Tab", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "]", "\\", "Num7", "Num8", "Num9", "Num+" },
            { "Caps", "A", "S", "D", "F", "G", "H", "J", "K", "L", ";", "'", "Enter", "", "Num4", "Num5", "Num6", "" },
            { "LShift", "Z", "X", "C", "V", "B", "N", "M", ",", ".", "/", "RShift", "Up", "", "Num1", "Num2", "Num3", "NumEnter" },
            { "LCtrl", "Win", "LAlt", "", "", "Space", "", "", "", "RAlt", "Fn", "RCtrl", "Left", "Down", "Right", "Num0", "Num.", "" }
        };

        public static readonly string[] mouseStr = new string[] {
            "", "MOUSE_LCLICK", "MOUSE_RCLICK", "", "", "MOUSE_WHEEL_UP", "MOUSE_WHEEL_DOWN", "MOUSE_UP", "MOUSE_DOWN", "MOUSE_LEFT", "MOUSE_RIGHT"
        };
        /// <summary>
        /// These indices point into mouseStr and must stay in step with its order.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;
    }
}
