/*
 * Maps Windows virtual-key codes to row and column positions on a six-row key grid, and holds
 * label tables for keys, mouse actions and media actions. It also defines serializable structures
 * that say what a grid position does: a plain remapped key or mouse action (ModKey), a multi-step
 * sequence (ProgKey) or a media action (MediaKey), grouped per position in Key and laid out in a
 * two-dimensional grid by FullKeyProg. A lookup starts by indexing VK_TO_INDEX with a key code to
 * get a row/column pair. EnterDetected can then override that pair, and IsPhyKey filters out pairs
 * that are unmapped or out of range. Rows 0–5 and columns 0–17 fit the default 6×18 grid that
 * FullKeyProg allocates.
 */
using System;
using System.Resources;

namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// Static lookup tables and helpers only; nothing here holds per-instance state.
    /// </summary>
    public class KeyList
    {
        /// <summary>
        /// 小键盘回车(扩展键)映射到 行4 列17
        /// </summary>
        public static void EnterDetected(int vkCode, ref byte row, ref byte col)
        {
            // Matches only when the low byte is 0x0D and, of bits 8–11, only bit 8 is set. For
            // example, 0x10D gives row 4, col 17, while a plain 0x0D or 0x30D leaves both refs
            // untouched. The caller must fill row and col first, for example from VK_TO_INDEX,
            // where VK_RETURN gives {3, 13].
            if ((vkCode & 0xFF) == 0x0D && (vkCode & 0xF00) == 0x100)
            {
                row = 4;
                col = 17;
            }
        }

        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            // 0xFF in either coordinate is the "unmapped" marker used throughout VK_TO_INDEX, so
            // such pairs are rejected first.
            if (appCol != 0xFF && appRow != 0xFF)
            {
                // Only the column is really bounded, to 17, because a byte row is never negative.
                // For example, VK_PAUSE maps to {2, 0x12} and returns false because column 18
                // exceeds 17, while VK_A at {3, 1} returns true.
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
        /// Indexed directly by virtual-key code, with 223 rows covering codes 0 through 222
        /// (VK_OEM_7). Each row is {row, col}, and {0xFF, 0xFF} marks a code with no grid position.
        /// For example, VK_A = 65 gives row 3, col 1. A code above 222 throws
        /// IndexOutOfRangeException, so callers must range-check first. The rows used run from 0 to
        /// 5, and the columns from 0 to 0x12.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX =
        {
            /* Custom Index used in Software */
            { 0xFF, 0xFF },/* (0) */
            { 0xFF, 0xFF },/* VK_LBUTTON */
            { 0xFF, 0xFF },/* VK_RBUTTON */
            { 0xFF, 0xFF },/* VK_CANCEL */
            { 0xFF, 0xFF },/* VK_MBUTTON */
            { 0xFF, 0xFF },/* VK_XBUTTON1 */
            { 0xFF, 0xFF },/* VK_XBUTTON2 */
            { 0xFF, 0xFF },/* (7) */
            { 0x01, 0x0D },/* VK_BACK */
            { 0x02, 0x00 },/* VK_TAB */
            { 0xFF, 0xFF },/* (10) */
            { 0xFF, 0xFF },/* (11) */
            { 0xFF, 0xFF },/* VK_CLEAR */
            { 0x03, 0x0D },/* VK_RETURN */
            { 0xFF, 0xFF },/* (14) */
            { 0xFF, 0xFF },/* (15) */
            { 0xFF, 0xFF },/* VK_SHIFT */
            { 0xFF, 0xFF },/* VK_CONTROL */
            { 0xFF, 0xFF },/* VK_MENU */
            { 0x02, 0x12 },/* VK_PAUSE */
            { 0x03, 0x00 },/* VK_CAPITAL */
            { 0xFF, 0xFF },/* VK_KANA */
            { 0xFF, 0xFF },/* (22) */
            { 0xFF, 0xFF },/* VK_JUNJA */
            { 0xFF, 0xFF },/* VK_FINAL */
            { 0xFF, 0xFF },/* VK_KANJI */
            { 0xFF, 0xFF },/* (26) */
            { 0x00, 0x00 },/* VK_ESCAPE */
            { 0xFF, 0xFF },/* VK_CONVERT */
            { 0xFF, 0xFF },/* VK_NONCONVERT */
            { 0xFF, 0xFF },/* VK_ACCEPT */
            { 0xFF, 0xFF },/* VK_MODECHANGE */
            { 0x05, 0x05 },/* VK_SPACE */
            { 0x00, 0x10 },/* VK_PRIOR */
            { 0x00, 0x11 },/* VK_NEXT */
            { 0x00, 0x0F },/* VK_END */
            { 0x00, 0x0E },/* VK_HOME */
            { 0x05, 0x0C },/* VK_LEFT */
            { 0x04, 0x0D },/* VK_UP */
            { 0x05, 0x0E },/* VK_RIGHT */
            { 0x05, 0x0D },/* VK_DOWN */
            { 0xFF, 0xFF },/* VK_SELECT */
            { 0xFF, 0xFF },/* VK_PRINT */
            { 0xFF, 0xFF },/* VK_EXECUTE */
            { 0x00, 0x12 },/* VK_SNAPSHOT */
            { 0x00, 0x0D },/* VK_INSERT */
            { 0x03, 0x0C },/* VK_DELETE */
            { 0xFF, 0xFF },/* VK_HELP */
            { 0x01, 0x0A },/* VK_0 */
            { 0x01, 0x01 },/* VK_1 */
            { 0x01, 0x02 },/* VK_2 */
            { 0x01, 0x03 },/* VK_3 */
            { 0x01, 0x04 },/* VK_4 */
            { 0x01, 0x05 },/* VK_5 */
            { 0x01, 0x06 },/* VK_6 */
            { 0x01, 0x07 },/* VK_7 */
            { 0x01, 0x08 },/* VK_8 */
            { 0x01, 0x09 },/* VK_9 */
            { 0xFF, 0xFF },/* (58) */
            { 0xFF, 0xFF },/* (59) */
            { 0xFF, 0xFF },/* (60) */
            { 0xFF, 0xFF },/* (61) */
            { 0xFF, 0xFF },/* (62) */
            { 0xFF, 0xFF },/* (63) */
            { 0xFF, 0xFF },/* (64) */
            { 0x03, 0x01 },/* VK_A */
            { 0x04, 0x05 },/* VK_B */
            { 0x04, 0x03 },/* VK_C */
            { 0x03, 0x03 },/* VK_D */
            { 0x02, 0x03 },/* VK_E */
            { 0x03, 0x04 },/* VK_F */
            { 0x03, 0x05 },/* VK_G */
            { 0x03, 0x06 },/* VK_H */
            { 0x02, 0x08 },/* VK_I */
            { 0x03, 0x07 },/* VK_J */
            { 0x03, 0x08 },/* VK_K */
            { 0x03, 0x09 },/* VK_L */
            { 0x04, 0x07 },/* VK_M */
            { 0x04, 0x06 },/* VK_N */
            { 0x02, 0x09 },/* VK_O */
            { 0x02, 0x0A },/* VK_P */
            { 0x02, 0x01 },/* VK_Q */
            { 0x02, 0x04 },/* VK_R */
            { 0x03, 0x02 },/* VK_S */
            { 0x02, 0x05 },/* VK_T */
            { 0x02, 0x07 },/* VK_U */
            { 0x04, 0x04 },/* VK_V */
            { 0x02, 0x02 },/* VK_W */
            { 0x04, 0x02 },/* VK_X */
            { 0x02, 0x06 },/* VK_Y */
            { 0x04, 0x01 },/* VK_Z */
            { 0x05, 0x01 },/* VK_LWIN */
            { 0xFF, 0xFF },/* VK_RWIN */
            { 0x03, 0x12 },/* VK_APPS */
            { 0xFF, 0xFF },/* (94) */
            { 0xFF, 0xFF },/* VK_SLEEP */
            { 0x05, 0x0F },/* VK_NUMPAD0 */
            { 0x04, 0x0E },/* VK_NUMPAD1 */
            { 0x04, 0x0F },/* VK_NUMPAD2 */
            { 0x04, 0x10 },/* VK_NUMPAD3 */
            { 0x03, 0x0E },/* VK_NUMPAD4 */
            { 0x03, 0x0F },/* VK_NUMPAD5 */
            { 0x03, 0x10 },/* VK_NUMPAD6 */
            { 0x02, 0x0E },/* VK_NUMPAD7 */
            { 0x02, 0x0F },/* VK_NUMPAD8 */
            { 0x02, 0x10 },/* VK_NUMPAD9 */
            { 0x01, 0x10 },/* VK_MULTIPLY */
            { 0x02, 0x11 },/* VK_ADD */
            { 0x04, 0x11 },/* VK_SEPARATOR */
            { 0x01, 0x11 },/* VK_SUBTRACT */
            { 0x05, 0x10 },/* VK_DECIMAL */
            { 0x01, 0x0F },/* VK_DIVIDE */
            { 0x00, 0x01 },/* VK_F1 */
            { 0x00, 0x02 },/* VK_F2 */
            { 0x00, 0x03 },/* VK_F3 */
            { 0x00, 0x04 },/* VK_F4 */
            { 0x00, 0x05 },/* VK_F5 */
            { 0x00, 0x06 },/* VK_F6 */
            { 0x00, 0x07 },/* VK_F7 */
            { 0x00, 0x08 },/* VK_F8 */
            { 0x00, 0x09 },/* VK_F9 */
            { 0x00, 0x0A },/* VK_F10 */
            { 0x00, 0x0B },/* VK_F11 */
            { 0x00, 0x0C },/* VK_F12 */
            { 0xFF, 0xFF },/* VK_F13 */
            { 0xFF, 0xFF },/* VK_F14 */
            { 0xFF, 0xFF },/* VK_F15 */
            { 0xFF, 0xFF },/* VK_F16 */
            { 0xFF, 0xFF },/* VK_F17 */
            { 0xFF, 0xFF },/* VK_F18 */
            { 0xFF, 0xFF },/* VK_F19 */
            { 0xFF, 0xFF },/* VK_F20 */
            { 0xFF, 0xFF },/* VK_F21 */
            { 0xFF, 0xFF },/* VK_F22 */
            { 0xFF, 0xFF },/* VK_F23 */
            { 0xFF, 0xFF },/* VK_F24 */
            { 0xFF, 0xFF },/* (136) */
            { 0xFF, 0xFF },/* (137) */
            { 0xFF, 0xFF },/* (138) */
            { 0xFF, 0xFF },/* (139) */
            { 0xFF, 0xFF },/* (140) */
            { 0xFF, 0xFF },/* (141) */
            { 0xFF, 0xFF },/* (142) */
            { 0xFF, 0xFF },/* (143) */
            { 0x01, 0x0E },/* VK_NUMLOCK */
            { 0x01, 0x12 },/* VK_SCROLL */
            { 0xFF, 0xFF },/* (146) */
            { 0xFF, 0xFF },/* (147) */
            { 0xFF, 0xFF },/* (148) */
            { 0xFF, 0xFF },/* (149) */
            { 0xFF, 0xFF },/* (150) */
            { 0xFF, 0xFF },/* (151) */
            { 0xFF, 0xFF },/* (152) */
            { 0xFF, 0xFF },/* (153) */
            { 0xFF, 0xFF },/* (154) */
            { 0xFF, 0xFF },/* (155) */
            { 0xFF, 0xFF },/* (156) */
            { 0xFF, 0xFF },/* (157) */
            { 0xFF, 0xFF },/* (158) */
            { 0xFF, 0xFF },/* (159) */
            { 0x04, 0x00 },/* VK_LSHIFT */
            { 0x04, 0x0C },/* VK_RSHIFT */
            { 0x05, 0x00 },/* VK_LCONTROL */
            { 0x05, 0x0A },/* VK_RCONTROL */
            { 0x05, 0x02 },/* VK_LMENU */
            { 0x05, 0x09 },/* VK_RMENU */
            { 0xFF, 0xFF },/* (166) */
            { 0xFF, 0xFF },/* (167) */
            { 0xFF, 0xFF },/* (168) */
            { 0xFF, 0xFF },/* (169) */
            { 0xFF, 0xFF },/* (170) */
            { 0xFF, 0xFF },/* (171) */
            { 0xFF, 0xFF },/* (172) */
            { 0xFF, 0xFF },/* (173) */
            { 0xFF, 0xFF },/* (174) */
            { 0xFF, 0xFF },/* (175) */
            { 0xFF, 0xFF },/* (176) */
            { 0xFF, 0xFF },/* (177) */
            { 0xFF, 0xFF },/* (178) */
            { 0xFF, 0xFF },/* (179) */
            { 0xFF, 0xFF },/* (180) */
            { 0xFF, 0xFF },/* (181) */
            { 0xFF, 0xFF },/* (182) */
            { 0xFF, 0xFF },/* (183) */
            { 0xFF, 0xFF },/* (184) */
            { 0xFF, 0xFF },/* (185) */
            { 0x03, 0x0A },/* VK_OEM_1 */
            { 0x01, 0x0C },/* VK_OEM_PLUS */
            { 0x04, 0x08 },/* VK_OEM_COMMA */
            { 0x01, 0x0B },/* VK_OEM_MINUS */
            { 0x04, 0x09 },/* VK_OEM_PERIOD */
            { 0x04, 0x0A },/* VK_OEM_2 */
            { 0x01, 0x00 },/* VK_OEM_3 */
            { 0xFF, 0xFF },/* (193) */
            { 0xFF, 0xFF },/* (194) */
            { 0xFF, 0xFF },/* (195) */
            { 0xFF, 0xFF },/* (196) */
            { 0xFF, 0xFF },/* (197) */
            { 0xFF, 0xFF },/* (198) */
            { 0xFF, 0xFF },/* (199) */
            { 0xFF, 0xFF },/* (200) */
            { 0xFF, 0xFF },/* (201) */
            { 0xFF, 0xFF },/* (202) */
            { 0xFF, 0xFF },/* (203) */
            { 0xFF, 0xFF },/* (204) */
            { 0xFF, 0xFF },/* (205) */
            { 0xFF, 0xFF },/* (206) */
            { 0xFF, 0xFF },/* (207) */
            { 0xFF, 0xFF },/* (208) */
            { 0xFF, 0xFF },/* (209) */
            { 0xFF, 0xFF },/* (210) */
            { 0xFF, 0xFF },/* (211) */
            { 0xFF, 0xFF },/* (212) */
            { 0xFF, 0xFF },/* (213) */
            { 0xFF, 0xFF },/* (214) */
            { 0xFF, 0xFF },/* (215) */
            { 0xFF, 0xFF },/* (216) */
            { 0xFF, 0xFF },/* (217) */
            { 0xFF, 0xFF },/* (218) */
            { 0x02, 0x0B },/* VK_OEM_4 */
            { 0x02, 0x0D },/* VK_OEM_5 */
            { 0x02, 0x0C },/* VK_OEM_6 */
            { 0x03, 0x0B },/* VK_OEM_7 */
        };

        /// <summary>
        /// A 6×19 label table. A rectangular array initializer needs every inner block to hold
        /// exactly 19 entries, so adding or removing one in a single row stops compilation.
        /// </summary>
        public static readonly string[,] keyStr =
        {
            {
                "%",      "反斜杠", "Left",  "Down",   "Right",
                "⇞",   "⇟",  "Del",    "PrtSc,SysRq,*","Ins",
                "\\",     "Tab", "|",      "Esc",     "↑",
                 "=",      "数字8",   "0拆双0",  "]",
            },
            {
                "P" +"3",      "N" +"9",    "H" +"\x32",    "N" +"\x32",    "D" +"4",
                "4拆双4",    "5拆双5",    "6拆双6",    "7拆双7",    "8拆双8",
                "[",           "K",    ";",   "I",     "J",
                "N" +"7",      "上",    "右",    "左",
            },
            {
                "F",    "*数字",      "Ctrl",     "数字9等于1",   "数字6",
                "数字3等于3",    "点",      "点",      "数字6",    "数字3",
                "- 破折",     "数字+",      "Ctrl",        "\x4f",     "数字4",
                "F" +"5",    "\x50",     "空格",    "菜单",
            },
            {
                "个", "M","B","右Shift","",
                "Home",    "Pgup",    "大写",    "'",    "",
                "=",    "Fn","宏键",  "Z键",    "关机",
                "Shift", "Pgup","左",   "上",
            },
            {
                "",   "F11",   "F12",  "F13",   "F14",  "F15",
                "F16",  "F17",  "F18",  "F19",  "F20",   "F21",
                "F22", "F23", "F24", "", "", "", ""
            },
            {
                "左Shift","",  "0",   "1","",   "", "", "",   "3",   "",  "", "",
                "4",  "5","6", "7","8", "","",
            },
        };

        /// <summary>
        /// Eleven labels indexed 0–10; the *_INDEX fields below pick entries out of it.
        /// </summary>
        public static readonly string[] mouseStr =
        {
            "",
            "M左键",
            "M右键",
            "",
            "M中键",
            "M",
            "M",
            "M上",
            "M下",
            "M左",
            "M右",
        };
        /// <summary>
        /// These six indices point into mouseStr, for example mouseStr[MOUSE_UP_INDEX] is
        /// mouseStr[7]. They are plain static fields, not constants, so any code can reassign them.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 5;
        public static byte WHEEL_DOWN_INDEX = 6;
        public static byte MOUSE_UP_INDEX = 7;
        public static byte MOUSE_DOWN_INDEX = 8;
        public static byte MOUSE_LEFT_INDEX = 9;
        public static byte MOUSE_RIGHT_INDEX = 10;

        /// <summary>
        /// Two rows of eight labels each. An index of 0–7 in the second dimension selects the entry
        /// within a row.
        /// </summary>
        public static readonly string[,] mediaStr =
        {
            {
                "播放,暂停", "停止", "跳转上一曲" ,"跳转下一曲", "静音", "降低音量", "提高音量" ,"唤醒"
            },
            {
                "" ,"开始录制","停止录制" ,"播放录制", "" ,"" ,"" ,""
            }
        };

        /// <summary>
        /// Eighteen masks, each with exactly one bit set and no two alike. Any subset can therefore
        /// be ORed into one uint and tested again with a bitwise AND without overlap.
        /// </summary>
        public static uint[] ScanValueList = { 
            0x80000000,
            0x20000000,
            0x40000000,
            0x08000000,
            0x02000000,
            0x00000020,
            0x00000010,
            0x00000040,
            0x00000001,
            0x00020000,
            0x00008000,
            0x00002000,
            0x00080000,
            0x01000000,
            0x00400000,
            0x00100000,
            0x00040000,
            0x00000002,
        };
    }
    /// <summary>
    /// Marked serializable together with ProgKey, MediaKey, Key and FullKeyProg, so a whole
    /// FullKeyProg graph can be serialized as long as every object reachable from it is also
    /// serializable.
    /// </summary>
    [Serializable]
    public class ModKey
    {
        public byte type;       // 键鼠类型
        public byte keyCol;     // 键值:列
        public byte keyRow;     // 键值:行
        public byte mouseButton;  // 鼠标按键
        public ushort mouseX;     // 鼠标移动X
        public ushort mouseY;    // 鼠标移动Y
        public byte mouseWheel;   // 鼠标滚轮
        public byte mode;      // 模式
        public ushort interval;  // 间隔时间

        /// <summary>
        /// 克隆对象
        /// </summary>
        public ModKey Clone()
        {
            // Every field is a value type, so this field-by-field copy shares nothing with the
            // original.
            return new ModKey()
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
    /// 宏键结构
    /// </summary>
    [Serializable]
    public class ProgKey
    {
        /// <summary>
        /// Declared limit only: neither constructor nor Clone checks step against it.
        /// </summary>
        public const int MAX_PROG_STEP = 600;            // 宏最大步数

        public ushort step;                               // 宏的步数
        public byte isRoll;                               // 是否循环宏
        public byte isComboMode;                         // 是否是组合宏模式
        public ushort rollDelay;                         // 宏间的延时时间

        /// <summary>
        /// Each array holds one slot per step, and index i across all six arrays describes step i,
        /// so the arrays must stay the same length.
        /// </summary>
        public uint[] interval;
        public byte[] type;                              // 宏的键类型
        public byte[] keyCol;                            // 宏的键列
        public byte[] keyRow;                            // 宏的键行
        public byte[] mouseButton;                       // 宏的键类型是鼠标时，数据是鼠标按键
        public byte[] status;                            // 键的按下/弹起状态

        /// <summary>
        /// Carried along by Clone but not otherwise updated in this class.
        /// </summary>
        public int upCnt = 0, downCnt = 0;

        /// <summary>
        /// Allocates all six per-step arrays with length step. The step field itself is not
        /// assigned here.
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
        /// Leaves all six arrays null. They stay null until assigned, and Clone copies them only
        /// when step is above zero.
        /// </summary>
        public ProgKey()
        {

        }

        public ProgKey Clone()
        {
            ProgKey output = new ProgKey();
            output.step = this.step;
            output.isRoll = this.isRoll;
            output.isComboMode = this.isComboMode;
            output.rollDelay = this.rollDelay;
            output.upCnt = this.upCnt;
            output.downCnt = this.downCnt;
            // If step is zero, the clone keeps null arrays. If step is above zero, every array
            // must be non-null or this block throws NullReferenceException.
            if (this.step > 0)
            {
                // Array.Clone on arrays of value types yields independent copies, so editing the
                // clone's steps does not alter the source.
                output.interval = (uint[])this.interval.Clone();
                output.type = (byte[])this.type.Clone();
                output.keyCol = (byte[])this.keyCol.Clone();
                output.keyRow = (byte[])this.keyRow.Clone();
                output.mouseButton = (byte[])this.mouseButton.Clone();
                output.status = (byte[])this.status.Clone();
            }
            return output;
        }
    }

    /// <summary>
    /// 媒体键结构
    /// </summary>
    [Serializable]
    public class MediaKey
    {
        /// <summary>
        /// index defaults to 1 and data to 0 when the parameterless constructor is used.
        /// </summary>
        public byte index;
        public byte data;

        public MediaKey Clone()
        {
            return new MediaKey()
            {
                index = this.index,
                data = this.data,
            };
        }

        public MediaKey(byte index, byte data)
        {
            this.index = index;
            this.data = data;
        }

        /// <summary>
        /// Gives index 1 rather than the zero that field defaults would give.
        /// </summary>
        public MediaKey()
        {
            this.index = 1;
            this.data = 0;
        }
    }

    /// <summary>
    /// One grid cell. new Key() leaves mod, prog and media null, so callers must create whichever
    /// one the cell uses before reading it.
    /// </summary>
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
        /// <summary>
        /// Set and read only outside this class; neither constructor assigns uid or allStep.
        /// </summary>
        public uint uid;
        public uint allStep;
        public Key[,] key;

        public FullKeyProg()
        {
            // The default grid has 6 rows and 18 columns, indexed as [row, col]. It holds rows 0–5
            // and columns 0–17 from VK_TO_INDEX, including the (4, 17) that EnterDetected
            // produces. Pairs with column 0x12 fall outside it.
            this.key = new Key[6, 18];
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 18; j++)
                {
                    // Each cell gets its own Key, so no two positions share one. The mod, prog and
                    // media references inside each cell remain null.
                    this.key[i, j] = new Key();
                }
            }
        }

        public FullKeyProg(byte row_cnt, byte col_cnt)
        {
            // A row_cnt or col_cnt of zero produces an empty grid, and the loops then do nothing.
            this.key = new Key[row_cnt, col_cnt];
            for (int i = 0; i < row_cnt; i++)
            {
                for (int j = 0; j < col_cnt; j++)
                {
                    this.key[i, j] = new Key();
                }
            }
        }
    }

    public class TrigText
    {
        /// <summary>
        /// The class does not declare INotifyPropertyChanged, so listeners must subscribe to this
        /// event directly.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means that a subscriber removed between the
            // null check and the call cannot cause a NullReferenceException.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Assigns the backing field directly, so construction raises no PropertyChanged.
        /// </summary>
        public TrigText(string s)
        {
            _s = s;
        }

        private string _s;
        public string Text
        {
            get { return _s; }
            set
            {
                _s = value;
                // Raised on every assignment, including one that stores the same string again.
                this.OnPropertyChanged("Text");
            }
        }
    }
}
