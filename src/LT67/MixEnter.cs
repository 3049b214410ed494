/*
 * Serializable data for a grid of per-key settings: MixEnter holds a 15 by 5 array of ME_Key
 * entries, each with lock, mode and RGB byte fields and an optional ME_Custom sequence. An
 * ME_Custom keeps four parallel step arrays (delay, row, col, status). ME_CustomStep presents one
 * step of such a sequence for binding, naming its key from the ME_list table and working out a
 * display interval from the delays.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public class ME_list
    {
        public ME_list() { }
        /// <summary>
        /// Indexed [row, col] with 5 rows of 15 names, the reverse of MixEnter.key's [15, 5] shape;
        /// empty strings mark positions with no name.
        /// </summary>
        public readonly static string[,] keyStr = new string[,]
            {
                {"ESC", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10", "F11", "F12", "Delete", "Prt Scr"},
                {"`","1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "=", "Backspace", "Page Up"},
                {"Tab", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "", "\\", "Page Down"},
                {"LockCaps",     "A","S", "D", "F", "G", "H", "J", "K", "L", ";", "", "'", "Enter",   "Home"},
                {"Left Ctrl", "Left Gui", "Left Alt", "", "", "Space","","", "", "Right Alt",  "Right Gui", "Right Ctrl", "Left Arrow","Right Arrow","Down Arrow"}
            };
    }

    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;
        public byte isMulti;
        public byte isRoll;
        /// <summary>
        /// Count of steps; Clone copies the arrays only when this is above 0.
        /// </summary>
        public UInt16 step;
        public UInt32 rollDelay;
        public UInt32[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;
        public int downCnt;
        public int upCnt;
        /// <summary>
        /// All four arrays get the same length, so index i in each describes the same step.
        /// </summary>
        public ME_Custom(UInt16 step)
        {
            this.delay = new uint[step];//Interval
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];//status
        }

        /// <summary>
        /// Leaves every array null until assigned.
        /// </summary>
        public ME_Custom(){}

        public ME_Custom Clone()
        {
            ME_Custom cm = new ME_Custom();
            cm.isMulti = this.isMulti;
            cm.isRoll = this.isRoll;
            cm.rollDelay = this.rollDelay;

            cm.step = this.step;
            // With step 0 the clone's arrays stay null, the same as a default-constructed
            // ME_Custom.
            if (this.step > 0)
            {
                cm.delay = (uint[])this.delay.Clone();
                cm.col = (byte[])this.col.Clone();
                cm.row = (byte[])this.row.Clone();
                cm.status = (byte[])this.status.Clone();
            }

            return cm;
        }
    }

    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        private byte reserve1;
        private byte reserve2;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }

    [Serializable]
    public class MixEnter
    {
        public uint uid;
        public uint allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;

        public ME_Key[,] key;
        public MixEnter()
        {
            this.uid = 458754;
            // First dimension 15, second 5; each slot gets its own ME_Key, whose custom starts
            // null.
            this.key = new ME_Key[15, 5];
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    this.key[i, j] = new ME_Key();
                }
            }
        }
    }

    public class ME_CustomStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private ME_Custom me;
        private int index;
        private int step;
        private string interval;
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.me = pk;
            this.index = curstep;
            this.Step = this.index + 1;
            // With isSumDelay the stored delays are cumulative: delays 100, 250, 400 give 100 for
            // index 0, 150 for index 1 and 150 for index 2. The subtraction is unsigned, so a
            // later delay smaller than the one before wraps to a very large value.
            if (isSumDelay == true)
            {
                if (curstep > 0)
                {
                    this.Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                }
                else
                {
                    this.Interval = pk.delay[curstep].ToString();
                }
            }
            else
            {
                this.Interval =pk.delay[curstep].ToString();
            }
        }

        public int Step
        {
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }
        public string Name
        {
            get
            {
                // row and col index ME_list.keyStr directly, so row must be 0–4 and col 0–14.
                return ME_list.keyStr[this.me.row[this.index], this.me.col[this.index]];
            }
        }

        public string Status
        {
            get
            {
                if (this.me.status[this.index] == (byte)MODKEY_CONTROL.PRESS)
                {
                    return "键按下";
                }
                else
                {
                    return "键放开";
                }
            }
        }
        /// <summary>
        /// Holds its own string; setting it raises PropertyChanged but does not write back into the
        /// ME_Custom delays.
        /// </summary>
        public string Interval
        {
            get
            {
                return this.interval;
            }
            set
            {
                this.interval = value;
                OnPropertyChanged("Interval");
            }
        }
    }
}
