/*
 * Defines per-key settings and their step sequences. MixEnter owns an 18 by 6 grid of ME_Key
 * entries, each with lock and mode flags, a custom colour and an optional ME_Custom sequence.
 * ME_Custom stores a sequence as parallel delay, column, row and status arrays indexed by step.
 * ME_CustomStep wraps one step of such a sequence for display, naming the key through the 6 by 18
 * ME_list table and turning delays into interval text. ME_Normal holds only a colour choice.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.U98
{
    public class ME_list
    {
        /// <summary>
        /// Indexed [row, column] with 6 rows and 18 columns; ME_CustomStep.Name reads it with a
        /// step's row and col, so those must stay below 6 and 18.
        /// </summary>
        public static readonly string[,] keyStr = new string[6, 18]
        {
            {
                "F1",
                "",
                "DEL",
                "1",
                "!",
                "Q",
                "A",
                "Z",
                "CapsLk",
                "W",
                "S",
                "X",
                "2",
                "@",
                "～",
                "~",
                "NumLk",
                "ESC"
            },
            {
                "F2",
                "F4",
                ":",
                "3",
                "#",
                "E",
                "D",
                "C",
                "HOME",
                "R",
                "F",
                "V",
                "4",
                "$",
                "KP7",
                "KP4",
                "KP1",
                "KP=/CLR"
            },
            {
                "F3",
                "F6",
                "宏",
                "5",
                "%",
                "T",
                "G",
                "B",
                "亮度-",
                "Y",
                "H",
                "N",
                "6",
                "^",
                "KP8",
                "KP5",
                "KP2",
                "左ALT"
            },
            {
                "F7",
                "F5",
                "7",
                "&",
                "U",
                "J",
                "M",
                "8",
                "*",
                "I",
                "K",
                ">",
                "," ,
                "・",
                "KP9",
                "KP6",
                "KP3",
                "左招"
            },
            {
                "F8",
                "NxLk",
                "9",
                "(",
                "O",
                "L",
                "END",
                "0",
                ")",
                "亮度+",
                "P",
                "?",
                "/",
                ":",
                "_",
                "+",
                "K-ENT",
                "PgUp"
            },
            {
                "F9",
                "F10",
                "挡+",
                "-",
                "S",
                "控",
                "\"",
                "=",
                "停",
                "Bksp",
                "[",
                "K.",
                "{",
                "}",
                "BKS",
                "K-",
                "K*",
                "Pgdn"
            }
        };
    }
    public class ME_Normal
    {
        public byte isCustomRGB; // 自定义选项
        public byte r, g, b; // 用户自定义的颜色
    }
    [System.Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;
        public byte isMulti; // 0 : Down 模式；1 : Down-到delay锁定，Up模式
        public byte isRoll; // 0 : 延时删除；1 ：循环操作
        public ushort step;
        public uint rollDelay;
        public uint[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status; // 0 : Down 顺序；1 : Up 顺序；2 : Down-直到Up置1才触发Up顺序；3: 触发后弹起前显示下一个Down直到延时删除
        public int downCnt;
        public int upCnt;

        /// <summary>
        /// Allocates the four parallel per-step arrays, each with one slot per step.
        /// </summary>
        public ME_Custom(ushort step)
        {
            this.delay = new uint[step];
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];
        }
        /// <summary>
        /// Leaves every array null; Clone uses this constructor and fills the arrays only when
        /// there are steps.
        /// </summary>
        public ME_Custom()
        {

        }
        public ME_Custom Clone() // 深度复制
        {
            ME_Custom entCus = new ME_Custom();
            entCus.isMulti = this.isMulti;
            entCus.isRoll = this.isRoll;
            entCus.rollDelay = this.rollDelay;
            entCus.step = this.step;
            // With step 0 the copy keeps null arrays and the source arrays are never read, so they
            // may themselves be null. Otherwise each array is cloned, so the copy can be edited on
            // its own. downCnt and upCnt start at 0 in the copy.
            if (this.step > 0)
            {
                entCus.delay = this.delay.Clone() as uint[];
                entCus.col = this.col.Clone() as byte[];
                entCus.row = this.row.Clone() as byte[];
                entCus.status = this.status.Clone() as byte[];
            }
            return entCus;
        }
    }
    [System.Serializable]
    public class ME_Key // 要和Struct一一对应
    {
        public byte locked; // 0 解锁，1 锁定
        public byte mode; // 0 正常模式，1 自定义模式
        private byte reserved1;
        private byte reserved2;
        public byte isCustomRGB; // 自定义选项
        public byte r, g, b; // 用户自定义的颜色
        /// <summary>
        /// Not created by MixEnter's constructor, so it is null until assigned.
        /// </summary>
        public ME_Custom custom; // 自定义模式
    }
    [System.Serializable]
    public class MixEnter
    {
        public uint uid;
        public uint allStep;
        public byte entireMode; // 0 正常模式，1 自定义模式
        public byte entireCustomRGB; // 自定义选项
        public byte entireR, entireG, entireB; // 用户自定义的颜色
        public ME_Key[,] key;

        public MixEnter()
        {
            // Every new instance starts with this fixed uid.
            this.uid = 458754U;
            // Dimensions are [18, 6], the transpose of ME_list.keyStr's [6, 18]; each slot gets
            // its own ME_Key, so none is null.
            this.key = new ME_Key[18, 6];
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    this.key[i, j] = new ME_Key();
                }
            }
        }
    }
    public class ME_CustomStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private ME_Custom cus;
        private int curstep, cur_step;
        private string interval;
        /// <summary>
        /// curstep is the 0-based step index into pk's arrays; Step shows it 1-based, so step 0
        /// displays as 1.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.cus = pk;
            this.curstep = curstep;
            this.Step = this.curstep + 1;
            // When delays are stored as running totals, the interval is the difference from the
            // previous step. Delays of 100 then 350 give "250" for the second step, and the first
            // step shows its own delay.
            if (isSumDelay)
            {
                if (curstep > 0)
                {
                    Interval = (pk.delay[curstep] - pk.delay[(curstep - 1)]).ToString();
                }
                else
                {
                    Interval = pk.delay[curstep].ToString();
                }
            }
            else
            {
                Interval = pk.delay[curstep].ToString();
            }
        }
        public int Step
        {
            get { return this.cur_step; }
            set { this.cur_step = value; }
        }
        public string Name
        {
            get
            {
                return ME_list.keyStr[this.cus.row[this.curstep], this.cus.col[this.curstep]];
            }
        }
        public string Status
        {
            get
            {
                // Status 1 is shown as valid; every other code, including 2 and 3, shows as
                // invalid.
                if (this.cus.status[this.curstep] == 1)
                    return "有效";
                return "无效";
            }
        }
        public string Interval
        {
            get
            {
                return interval;
            }
            // Only the stored text changes; the ME_Custom delay array is not written, unlike
            // ProgStep.Interval.
            set
            {
                interval = value;
                NotifyPropertyChanged("Interval");
            }
        }
    }
}
