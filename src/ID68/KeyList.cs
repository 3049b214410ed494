/*
 * Static lookup tables and index helpers for a keyboard layout, plus serializable data classes
 * that describe what each key is assigned to do. VK_TO_INDEX holds row and column pairs, keyStr,
 * mouseStr and mediaStr hold display labels, and IsPhyKey, AppToPhyIndex and PhyToAppIndex convert
 * between a row-offset index and a zero-based one. ModKey, ProgKey and MediaKey are the payloads a
 * Key can reference, and FullKeyProg stores a grid of Key objects. Each payload class has a Clone
 * that builds a new instance, so changing the copy leaves the source untouched.
 */
using System;

namespace RenraDex.Keyboard.ID68
{
    public class KeyList
    {

        /// <summary>
        /// Each entry is a row and column pair, looked up by its position in the table. The pair
        /// 255,255 marks a position with no key, and IsPhyKey rejects a pair if either half is 255.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = {
            { 255,255},{255,255},{255,255},      {255,255},{255,255},{255,255},{255,255},{255,255},{          1, 13},{          2,  0},{255,255},{255,255},{255,255},{          3, 13},{255,255},{255,255},{255,255},{255,255},{255,255},{          3, 15},{          3,  0},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{   1,  0},{255,255},{255,255},{255,255},{255,255},{          5,  5},
            { 3,14},{4,14},{3,16},  {2,16},  {5,12},  {4,13},  {5,14},{5,13},{255,255},{255,255},{255,255},{          1, 15},{          1, 16},{          2, 14},{255,255},   {1, 10},   {1,  1},   {1,  2},   {1,  3},   {1,  4},   {1,  5},   {1,  6},   {1,  7},   {1,  8},   {1,  9},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},
            {  3,1},{4,6},{4,4},  {3,3},{2, 3},{3, 4},  {3,5},{3,6},  { 2,8},  { 3,7},  { 3,8},  { 3,9},  { 4,8},{4,7},{2,9},{2,10},{         2, 1},{         2, 4},{         3, 2},{         2, 5},{         2, 7},{         4, 5},{         2, 2},{         4, 3},{         2, 6},{         4, 2},{         5, 1},{255,255},{         5, 15},
          { 255,255},{255,255},{5, 17},  { 4,17},  { 4,18},  { 4,19},  { 3,17},  { 3,18},  { 3,19},  { 2,17},  { 2,18},  { 2,19},{         1, 19},{         2, 20},{255,255},{         1, 20},{         5, 19},{         1, 18},   {0,  2},   {0,  3},   {0,  4},   {0,  5},   {0,  6},   {0,  7},   {0,  8},   {0,  9},   {0, 10},   {0, 11},   {0, 12},    {0, 13},
            { 255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},
            { 255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{          1, 17},{          2, 15},
            { 255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},
            { 255,255},{255,255},{255,255},{255,255},
            {          4, 0},{         4, 12},{         5,  0},{         5,  11},{         5,  2},{         5,  9},
            { 255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},
            { 255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},
            {          3, 10},    {1, 12},   {4,  9},   {1, 11},    { 4,10},    {4,11},   {1,  14},
            { 255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},
            { 255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},{255,255},
            { 255,255},{255,255},{255,255},{255,255},{255,255},{255,255},
            {  2, 11},  {  2, 13},  {  2, 12},  {  3, 11} };

        /// <summary>
        /// Six rows of 21 labels, read as [row, column]. A leading \r\n puts the label on a second
        /// line when it is shown, and an empty string means the cell has no label.
        /// </summary>
        public static readonly string[,] keyStr = {
            { "Esc", "", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10", "F11", "F12", "PrtSc", "ScrLock", "Pause", "", "", "", "" },
            { "~", "\r\n1", "\r\n2", "\r\n3", "\r\n4", "\r\n5", "\r\n6", "\r\n7", "\r\n8", "\r\n9", "\r\n0", "\r\n-", "\r\n=", "\r\nback space", "Ins", "Hm", "PgUp", "", "", "", "" },
            { "Tab", "\r\nQ", "\r\nW", "\r\nE", "\r\nR", "\r\nT", "\r\nY", "\r\nU", "\r\nI", "\r\nO", "\r\nP", "\r\n[", "\r\n]", "\\", "Del", "End", "PgDn", "", "", "", "" },
            { "Caps", "\r\nA", "\r\nS", "\r\nD", "\r\nF", "\r\nG", "\r\nH", "\r\nJ", "\r\nK", "\r\nL", "\r\n;", "\r\n'", "", "\r\nEnter", "", "", "", "Mute", "", "", "" },
            { "Shift", "\r\n", "\r\nZ", "\r\nX", "\r\nC", "\r\nV", "\r\nB", "\r\nN", "\r\nM", "\r\n,", "\r\n.", "\r\n/", "\r\nShift", "", "", "", "", "\r\nthe up ", "the Vol +", "", "" },
            { "Ctrl", "\r\n0", "\r\n0", "", "", "\r\nthe left and right space", "", "", "", "\r\n", "\r\nthe left ", "\r\nthe  down", "\r\nthe right", "the most", "", "the last", "\r\nthe left ", "\r\nthe right", "", "the Vol -", "" }
        };

        /// <summary>
        /// Labels read by index. The constants below point into this array, so WHEEL_UP_INDEX 5
        /// gives "Wheel Up" and MOUSE_RIGHT_INDEX 10 gives "Right Move".
        /// </summary>
        public static readonly string[] mouseStr =
        {
            "" , "Left Btn", "Right Btn", "", "Middle Btn",
            "Wheel Up", "Wheel Down", "Spd Up", "Spd Down", "Move Left", "Right Move"
        };
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;

        /// <summary>
        /// Two rows of eight labels, read as [row, index]. Empty strings mark slots that have no
        /// label.
        /// </summary>
        public static readonly string[,] mediaStr =
        {
            {"Mute", "Vol +", "Vol -", "Stop", "Play/Pause", "Prev", "Next", "Disable" },
            { "","   me","App","Email", "", "", "", ""}
        };

        /// <summary>
        /// Fifteen masks, each with exactly one bit set, and no two of them alike.
        /// </summary>
        public static uint[] ScanValueList = 
        {
            0x00000001,
            0x00000002,
            0x00000040,
            0x00100000,
            0x01000000,
            0x00002000,
            0x00000008,
            0x00000020,
            0x00000400,
            0x00004000,
            0x00001000,
            0x00008000,
            0x40000000,
            0x00000004,
            0x20000000
        };

        /// <summary>
        /// Changes row and col only when the low byte of vkCode is 13 and bits 8 to 11 hold exactly
        /// 1. For example, 0x10D sets row 4 and col 20, while 0x00D or 0x30D leave both unchanged,
        /// so the caller's earlier values stand.
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            if((vkCode & 0xff)==13&&(vkCode & 0xf00)==0x100)
            {
                row = 4;
                col = 20;
            }
        }

        /// <summary>
        /// Accepts a row of at least 1 and a column from 0 to 14. For example, (3, 10) gives true,
        /// while (0, 5) and (2, 16) give false. The check against 255 matters for the row, because
        /// 255 would otherwise pass the row test.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            if (appCol != 255 && appRow != 255)
            {
                if (appRow >= 1 && appCol <= 14)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the row changes, going down by one, so app row 1 becomes row 0, and col is not
        /// touched. Row 0 wraps to 255 in the default unchecked context. For rows 1 to 5 that pass
        /// IsPhyKey, the result fits inside the default 5 by 15 FullKeyProg grid.
        /// </summary>
        public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
        {
            appRow = (byte)(appRow -1);
        }

        /// <summary>
        /// Reverses AppToPhyIndex by adding one to the row. A row of 255 wraps to 0 in the default
        /// unchecked context.
        /// </summary>
        public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
        {
            appRow = (byte)(appRow + 1);
        }
    }

    [Serializable]
    public class ModKey
    {
        public byte type;
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public UInt16 mouseX;
        public UInt16 mouseY;
        public byte mouseWheel;
        public byte mode;
        public UInt16 interval;

        /// <summary>
        /// Every field is a value type, so this field-by-field copy shares nothing with the source.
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
                interval = this.interval
            };
        }
    }

    [Serializable]
    public class ProgKey
    {
        /// <summary>
        /// Allocates all six per-step arrays with length step. The step field itself is not
        /// assigned here and stays 0.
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
        public ProgKey()
        {
        }
        public const int MAX_PROG_STEP = 600;

        public UInt16 step;
        public byte isRoll;
        public byte isComboMode;
        public UInt16 rollDelay;

        /// <summary>
        /// These arrays are allocated together with the same length and cloned together, so index i
        /// refers to the same step in each of them.
        /// </summary>
        public UInt32[] interval;
        public byte[] type;
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;
        public int upCnt;
        public int downCnt;

        public ProgKey Clone()
        {
            ProgKey that = new ProgKey();
            that.step = this.step;
            that.isRoll = this.isRoll;
            that.isComboMode = this.isComboMode;
            that.rollDelay = this.rollDelay;
            // The arrays are copied only when step is above 0. Otherwise the clone's arrays stay
            // null, even if the source has arrays. Array.Clone copies the elements of these
            // value-type arrays, so the copy is independent. upCnt and downCnt are not copied and
            // start at 0.
            if (this.step > 0)
            {
                that.interval = (uint[])this.interval.Clone();
                that.type = (byte[])this.type.Clone();
                that.keyCol = (byte[])this.keyCol.Clone();
                that.keyRow = (byte[])this.keyRow.Clone();
                that.mouseButton = (byte[])this.mouseButton.Clone();
                that.status = (byte[])this.status.Clone();
            }
            return that;
        }
    }

    [Serializable]
    public class MediaKey
    {
        public MediaKey(byte index, byte data)
        {
            this.index = index;
            this.data = data;
        }
        /// <summary>
        /// The parameterless form starts with index 1 and data 0.
        /// </summary>
        public MediaKey()
        {
            this.index = 1;
            this.data = 0;
        }
        public byte index;
        public byte data;

        public MediaKey Clone()
        {
            return new MediaKey
            {
                index = this.index,
                data = this.data
            };
        }
    }
    [Serializable]
    public class Key
    {
        public byte mode;
        public byte locked;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }

    [Serializable]
    public class FullKeyProg
    {
        public UInt32 uid;
        public UInt32 allStep;
        public Key[,] key;
        /// <summary>
        /// Builds a 5 by 15 grid and fills every cell with a new Key. Cells are therefore never
        /// null, though each Key's payloads still are.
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
        /// Does the same fill for a size the caller chooses. A count of zero gives an empty grid.
        /// </summary>
        public FullKeyProg(byte row_cnt,byte col_cnt)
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
}
