/*
 * Holds per-key settings for a 15-by-6 key grid: each ME_Key has mode, lock and custom RGB bytes,
 * plus an optional ME_Custom sequence of timed key steps stored as parallel delay, row, col and
 * status arrays. ME_CustomStep wraps one index of such a sequence for display, naming the key
 * through ME_list.keyStr and working out the step's interval from the stored delays. MixEnter
 * allocates the grid and fills every cell with an empty ME_Key.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.SK75
{
    public class ME_list
    {
        /// <summary>
        /// Key names laid out as 6 rows by 15 columns and indexed [row, col]; empty strings mark
        /// positions with no key.
        /// </summary>
        public static readonly string[,] keyStr =
        {
            {"Esc", "", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10", "F11", "F12", "" },
            {"~", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "=", "BkSp", ""},
            {"Tab", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "]", @"\", ""},
            {"CapsLk", "A", "S", "D", "F", "G", "H", "J", "K", "L", ";", @"'", "Enter", "", ""},
            {"Shift", "", "Z", "X", "C", "V", "B", "N", "M", ",", ".", "/", "", "Shift", ""},
            { "CTRL", "", "Win", "", "Alt", "Fn", "", "", "Alt", "", "CTRL", "", "", "Next", ""},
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
		public ushort step;
		public uint rollDelay;
		/// <summary>
		/// delay, col, row and status are parallel arrays, where index i of each describes the same
		/// step.
		/// </summary>
		public uint[] delay;
		public byte[] col;
		public byte[] row;
		public byte[] status;

        public int downCnt;
        public int upCnt;

        /// <summary>
        /// Sizes all four arrays to the given count; the step field itself is not assigned here.
        /// </summary>
        public ME_Custom(ushort step)
        {
            delay = new uint[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }

        public ME_Custom() { }

        public ME_Custom Clone()
        {
            ME_Custom clone = new ME_Custom();

            clone.isMulti = this.isMulti;
            clone.isRoll = this.isRoll;
            clone.rollDelay = this.rollDelay;
            clone.step = this.step;

            // With step 0 the arrays are not copied, so the clone's arrays stay null; downCnt and
            // upCnt are never copied and start at 0.
            if (this.step > 0) {
                clone.delay = (uint[])this.delay.Clone();
                clone.col = (byte[])this.col.Clone();
                clone.row = (byte[])this.row.Clone();
                clone.status = (byte[])this.status.Clone();
            }

            return clone;
        }
    }

    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
		byte reserved1;
        byte reserved2;

        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;

        /// <summary>
        /// Neither ME_Key nor MixEnter creates this, so it is null until assigned.
        /// </summary>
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
            uid = 458754;
            // The grid is 15 by 6, the reverse of ME_list.keyStr's 6 by 15, so the first index
            // runs over 15 and the second over 6.
            key = new ME_Key[15, 6];

            for(int i=0; i<15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    key[i, j] = new ME_Key();
                }
            }
        }
    }

    public class ME_CustomStep : INotifyPropertyChanged 
    {
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private ME_Custom custom;
        private int curStep;

        private int step;
        private string interval;

        /// <summary>
        /// With isSumDelay, delay holds running totals, so the interval is this step's total minus
        /// the previous one: delays 100 and 250 give step 1 an interval of 150, and the first step
        /// shows its own total. Otherwise each delay is shown as it is.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.custom = pk;
            this.curStep = curstep;
            this.Step = this.curStep + 1;

            if (isSumDelay)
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
                this.Interval = pk.delay[curstep].ToString();
            }
        }

        public int Step
        {
            get { return step; }
            set { step = value; }
        }

        public string Name
        {
            get
            {
                // Reads the current step's row and col on each call, so it reflects later edits to
                // the shared ME_Custom.
                return ME_list.keyStr[this.custom.row[this.curStep], this.custom.col[this.curStep]];
            }
        }

        public string Status
        {
            get
            {
                if (this.custom.status[this.curStep] == 1)
                {
                    return "Down";
                }
                // Any status other than 1 reads as Up.
                return "Up";
            }
        }

        public string Interval
        {
            get { return interval; }
            // Setting Interval changes only this string and raises the event; the ME_Custom delay
            // array is left unchanged.
            set
            {
                interval = value;
                OnPropertyChanged("Interval");
            }
        }
    }
}
