/*
 * Presents one step of an ME_Custom sequence as a bindable row. The step index picks that step's
 * entries from the parallel row, column, status and delay arrays, and Name looks up the key label
 * in ME_list.keyStr. Interval is computed once at construction and raises PropertyChanged whenever
 * it is set.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.IFDNL68
{
    public class ME_CustomStep : INotifyPropertyChanged
    {
        private ME_Custom mpk;
        private int _curstep;
        private int _step;
        private string _interval;

        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// curstep must be a valid index into pk's arrays. With isSumDelay the delays are read as
        /// running totals, so delays of 100, 250 and 400 give intervals of 100, 150 and 150; they
        /// must not decrease, or the uint subtraction wraps around to a huge value.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.mpk = pk;
            this._curstep = curstep;
            this.Step = this._curstep + 1;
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
            get
            {
                return this._step;
            }
            set
            {
                this._step = value;
            }
        }

        public string Name
        {
            get
            {
                return ME_list.keyStr[(int)this.mpk.row[this._curstep], (int)this.mpk.col[this._curstep]];
            }
        }

        public string Status
        {
            get
            {
                // A status of 1 gives the first label, and every other value, including 0, gives
                // the second.
                if (this.mpk.status[this._curstep] == 1)
                {
                    return "按下";
                }
                return "弹起";
            }
        }

        public string Interval
        {
            get
            {
                return this._interval;
            }
            set
            {
                this._interval = value;
                this.OnPropertyChanged("Interval");
            }
        }
    }
}
