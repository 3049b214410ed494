/*
 * Stores a recorded key sequence as parallel arrays of delay, column, row and status, along with
 * multi and roll flags and a roll delay. ME_CustomStep wraps one index of such a sequence for
 * display. It reads the key name from ME_list.keyStr and turns the stored delay into an interval
 * string.
 */
using System.ComponentModel;
using System;

namespace RenraDex.Keyboard.LT64
{
    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;

        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
        /// <summary>
        /// delay, col, row and status are parallel, so index k of each describes step k. delay may
        /// hold running totals, which ME_CustomStep subtracts when asked to.
        /// </summary>
        public uint[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;
        public int downCnt;
        public int upCnt;

        /// <summary>
        /// Allocates the four parallel arrays, each with one slot per requested step.
        /// </summary>
        public ME_Custom(ushort step)
        {
            delay = new uint[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }

        public ME_Custom()
        {
        }

        /// <summary>
        /// Copies the flags, roll delay and step count. It clones the arrays only when step is
        /// above zero, so a zero-step copy has null arrays. downCnt and upCnt start at zero in the
        /// copy.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom clone = new ME_Custom();

            clone.isMulti = isMulti;
            clone.isRoll = isRoll;
            clone.rollDelay = rollDelay;
            clone.step = step;

            if (step > 0)
            {
                clone.delay = (uint[])this.delay.Clone();
                clone.col = (byte[])this.col.Clone();
                clone.row = (byte[])this.row.Clone();
                clone.status = (byte[])this.status.Clone();
            }

            return clone;
        }
    }

    public class ME_CustomStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private ME_Custom prog;
        private int _cur_step;
        private int _step;
        private string _interval;

        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Keeps a reference to the sequence, so Name and Status reflect later edits to it. With
        /// isSumDelay, delay holds running totals and the interval is the gap to the previous step.
        /// For example, delays 120 and 300 at indexes 1 and 2 give "180" for index 2. Index 0, and
        /// every index without isSumDelay, shows the stored delay as is.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            prog = pk;
            _cur_step = curstep;
            Step = _cur_step + 1;
            if (isSumDelay)
            {
                if (curstep > 0)
                {
                    Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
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
            get { return _step; }
            set { _step = value; }
        }

        public string Name
        {
            get
            {
                // Looks up the step's row and column in ME_list.keyStr, so both must lie within
                // its 5 by 14 bounds.
                return ME_list.keyStr[prog.row[_cur_step], prog.col[_cur_step]];
            }
        }

        public string Status
        {
            get
            {
                // Status 1 maps to one label and every other value maps to the second.
                if (prog.status[_cur_step] == 1)
                    return ObfuscatorRuntime.HiddenStrings.Get(20174);
                return ObfuscatorRuntime.HiddenStrings.Get(20184);
            }
        }

        public string Interval
        {
            get
            {
                return _interval;
            }
            // Setting the interval changes only this wrapper's text and raises PropertyChanged;
            // the delay array is left as it is.
            set
            {
                _interval = value;
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20198));
            }
        }
    }
}
