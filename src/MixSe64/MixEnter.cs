/*
 * Holds data for a 5-row by 14-column key layout: a label table, RGB colour settings, and
 * ME_Custom, a recorded sequence of key up/down steps with delays. MixEnter keeps a grid of ME_Key
 * entries with whole-board colour fields. ME_CustomStep wraps one step of an ME_Custom so that a
 * bound list can show its key name, direction and interval.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.MixSe64
{
    public class ME_list
    {
        /// <summary>
        /// Indexed [row, col] with 5 rows and 14 columns; empty strings fill positions that have no
        /// key, and ME_CustomStep.Name reads it with a step's row and col.
        /// </summary>
        public static readonly string[,] keyStr = {
                                  {"卧槽", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "=", "退格", },
                              {"TAB", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "]", "\\"},
                              {"CAPS", "A", "S", "D", "F", "G", "H", "J", "K", "L", ";", "'", "", "回车" },
                              {"SHIFT", "", "Z", "X", "C", "V", "B", "N", "M", ",", ".", "/", "", "SHIFT", },
                              {"CTRL", "WIN", "ALT", "", "", "", "", "", "", "ALT", "FN", "", "APP", "CTRL" }
        };
    }
    public class ME_Normal
    {
        public byte isCustomRGB;//0:否，1：是
        public byte r;
        public byte g;
        public byte b;
    }
    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;//步数最大800

        public byte isMulti;
        public byte isRoll;
        public UInt16 step;//总步数
        public UInt32 rollDelay;//循环时的锁定时间

        public UInt32[] delay;//这是绝对延时     
        /// <summary>
        /// delay, col, row and status are parallel arrays: entry i of each describes step i.
        /// </summary>
        public byte[] col;
        public byte[] row;
        public byte[] status;//0:up,1:down

        public int downCnt;
        public int upCnt;

        /// <summary>
        /// Sizes the four step arrays to step; they hold zeros until filled.
        /// </summary>
        public ME_Custom(UInt16 step)
        {
            delay = new UInt32[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }
        public ME_Custom()
        {

        }

        /// <summary>
        /// Arrays are copied only when step is above zero; otherwise the copy's arrays stay null,
        /// even if the source has them.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom me = new ME_Custom();
            me.isMulti = this.isMulti;
            me.isRoll = this.isRoll;
            me.rollDelay = this.rollDelay;
            me.step = this.step;
            if (step > 0)
            {
                me.delay = (UInt32[])this.delay.Clone();
                me.col = (byte[])this.col.Clone();
                me.row = (byte[])this.row.Clone();
                me.status = (byte[])this.status.Clone();
            }
            return me;
        }
    }
    [Serializable]
    public class MixEnter
    {
        public UInt32 uid;
        public UInt32 allStep;//总步数
        public byte entireMode;//0:单灯，1：全部
        public byte entireCustomRGB;//0:按键原来的颜色，1:被修改过的颜色
        public byte entireR;
        public byte entireG;
        public byte entireB;

        /// <summary>
        /// Indexed [x, y] at 14 by 5, column first, which is the reverse order of ME_list.keyStr;
        /// the constructor fills all 70 slots.
        /// </summary>
        public ME_Key[,] key;

        public MixEnter()
        {
            this.uid = 0x70002;
            key = new ME_Key[14, 5];
            for (int x = 0; x < 14; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    key[x, y] = new ME_Key();
                }
            }
        }
    }
    public class ME_CustomStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ME_Custom p_temp_key;
        private int p_temp_index;
        private int p_temp_step;
        private string p_interval;
        internal void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Step is the 1-based number for display, so curstep 0 shows 1. With isSumDelay, the
        /// stored absolute delays are turned into gaps: delays 100 and 250 show 100 for step 0 and
        /// 150 for step 1. Otherwise the stored value is shown as it is.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            p_temp_key = pk;
            p_temp_index = curstep;
            Step = p_temp_index + 1;

            if (isSumDelay)
            {
                if (curstep > 0)
                {
                    Interval = (pk.delay[curstep] - pk.delay[curstep-1]).ToString();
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
            get
            {
                return p_temp_step;
            }
            set
            {
                p_temp_step = value;
            }
        }
        public string Name
        {
            get
            {
                return ME_list.keyStr[p_temp_key.row[p_temp_index], p_temp_key.col[p_temp_index]];
            }
        }
        public string Status
        {
            get
            {
                return p_temp_key.status[p_temp_index] == (byte)KEY_DEV_ACT.DOWN ? "Down" : "Up";
            }
        }
        /// <summary>
        /// Holds its own string: setting it raises a change notification but writes nothing back
        /// into the ME_Custom, unlike Name and Status, which read the shared arrays each time.
        /// </summary>
        public string Interval
        {
            get
            {
                return p_interval;
            }
            set
            {
                p_interval = value;
                OnPropertyChanged("Interval");
            }
        }

    }
}
