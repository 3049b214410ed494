/*
 * Holds keyboard configuration as plain data and exposes single sequence nodes for display
 * binding. MixEnter keeps one ME_Key per grid slot, and a key's ME_Custom stores a timed
 * press-and-release sequence as parallel per-node arrays. ME_CustomStep reads one node of such a
 * sequence by index, names its key through the ME_list table and turns its delay into an interval
 * string. The grids index differently: keyStr is [row, col] while MixEnter.key is [col, row].
 */
using System;
using System.ComponentModel;

using System.Windows.Threading;
using System.Windows;

using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.SK61
{
    public class ME_list
    {
        /// <summary>
        /// Key names laid out as five rows of fourteen columns and read as keyStr[row, col]; empty
        /// strings mark grid slots with no key, and ME_CustomStep.Name returns them as they are.
        /// </summary>
        public static readonly string[,] 
            keyStr
            = new string[,]
            {
                { 
                                   "_`_",                   "1",                   "2",                    "3",
                                   "4",                    "5",                   "6",                    "7",
                                   "8",                    "9",                   "0",                    "-",
                                   "=",                "BACKSPACE",
                },
                { 
                                 "TAB",                     "Q",                   "W",                    "E",
                                   "R",                     "T",                   "Y",                    "U",
                                   "I",                     "O",                   "P",                    "[",
                                   "]",                    "\\",
                },
                { 
                            "CAPSLOCK",                     "A",                   "S",                    "D",
                                   "F",                     "G",                   "H",                    "J",
                                   "K",                     "L",                   ";",                    "'",
                                   "",                  "ENTER",
                },
                { 
                             "L_Shift",                      "",                    "Z",                    "X",
                                   "C",                     "V",                   "B",                    "N",
                                   "M",                     ",",                   ".",                    "/",
                                   "",               "R_Shift",
                },
                { 
                            "L_Ctrl", "L_Win", "L_Alt",                            "", "",                            "",
                                 "Space",                      "", "",  "",           "R_Alt",     "Left",                "Down",
                                "Right",
                }
            };

    }
    public class ME_Normal
    {
        public byte isCustomRGB = 0;    // 是否自定义单键RGB
        public byte r = 0;              // R
        public byte g = 0;              // G
        public byte b = 0;              // B
    }
    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;    // 最大节点数
        public byte isMulti = 0;            // 是否循环(多次)
        public byte isRoll = 0;             // 是否连续滚动
        public ushort step = 0;             // 节点数
        public uint rollDelay = 0;          // 延时

        /// <summary>
        /// Allocates the four node arrays with one zeroed slot per node; index i across delay, col,
        /// row and status describes the same node.
        /// </summary>
        public ME_Custom(ushort step)
        {
            // 填补空缺
            this.delay = new uint[step];
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];
        }
        public ME_Custom() { }
        public uint[] delay;                // 延时数组
        public byte[] col;                  // 节点数组(列)
        public byte[] row;                  // 节点数组(行)
        public byte[] status;               // 状态数组

        /// <summary>
        /// 复制一份
        /// </summary>
        /// <returns></returns>
        public ME_Custom Clone()
        {
            ME_Custom me = new ME_Custom();
            me.isMulti = this.isMulti;
            me.isRoll = this.isRoll;
            me.rollDelay = this.rollDelay;
            me.step = this.step;
            // When step is zero the copy's arrays stay null; otherwise each array is copied, so
            // edits to the copy do not reach this instance. downCnt and upCnt are not copied and
            // start at zero.
            if (step > 0)
            {
                me.delay = (uint[])this.delay.Clone();
                me.col = (byte[])this.col.Clone();
                me.row = (byte[])this.row.Clone();
                me.status = (byte[])this.status.Clone();
            }
            return me;
        }
        public int downCnt = 0;             // 监视软件运行时用
        public int upCnt = 0;               // 监视软件运行时用
    }
    // 单个键的灯光配置 (与 ME_KeyStruct 对应)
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
    /// 按键配置结构体
    /// </summary>
    [Serializable]
    public class MixEnter
    {
        public uint allStep = 0;                      // 总节点数

#region 每个独立的键的模式

        public byte entireMode = 0;                   // 全体按键模式

        public byte entireCustomRGB = 0;              // 全体按键是否自定义每个键RGB
        public byte entireR = 0;                      // 配色1
        public byte entireG = 0;                      // 配色2
        public byte entireB = 0;                      // 配色3

        public ME_Key[,] key;                   // 每个键的配置，14 * 5维（与行列一致）

#endregion

#region 构造函数
        public MixEnter()
        {
            // Every slot of the 14 by 5 grid gets its own ME_Key, so lookups never meet null; each
            // key's custom field is left null here.
            this.key = new ME_Key[14, 5];
            for (int col = 0; col < 14; col++)
                for (int row = 0; row < 5; row++)
                    this.key[col, row] = new ME_Key();

        }
#endregion
    }
    public class ME_CustomStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; only the Interval setter calls
        /// it, so changes to Step are not announced.
        /// </summary>
        internal void PList(String info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// The shared sequence and the node position this row shows; Name and Status read its
        /// arrays each time, so they reflect later edits to onlykey.
        /// </summary>
        private ME_Custom onlykey;  // 节点
        private int index;
        private int step;           // 张数

        private String interval;    // 间隔
        // 张数
        public int Step
        {
            get { return this.step; }
            set { this.step = value; }
        }
        // 名称
        public String Name
        {
            get
            {
                // Row is the first index and column the second, so a node with row 0 and col 13
                // names BACKSPACE; a row or column outside 5 by 14 throws.
                return ME_list.keyStr[this.onlykey.row[this.index], this.onlykey.col[this.index]];
            }
        }
        // 状态
        public String Status
        {
            get
            {
                // A status of 1 shows the pressed label; every other value, including 0, shows the
                // released label.
                if (onlykey.status[index] == 1)
                {
                    return "按下";
                }
                else
                {
                    return "弹起";
                }
            }
        }
        //间隔
        public String Interval
        {
            get
            {
                return this.interval;
            }
            set
            {
                this.interval = value;
                PList("Interval");
            }
        }

        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.onlykey = pk;
            this.index = curstep;

            // Step is the one-based position shown to users, so node index 0 displays as 1.
            this.Step = this.index + 1;
            // With isSumDelay the interval is the gap from the previous node's delay: delays {100,
            // 250, 400} at curstep 2 give 150. The subtraction is on uint, so a smaller later
            // value wraps to a large number in an unchecked context.
            if (isSumDelay)
            {
                if (curstep > 0)
                {
                    this.Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                }
                else
                {
                    // The first node has no predecessor, so its own delay is the interval.
                    this.Interval = pk.delay[curstep].ToString();
                }
            }
            else
            {
                // Without isSumDelay each stored delay is already the interval and is shown as is.
                this.Interval = pk.delay[curstep].ToString();
            }
        }
    }
}
