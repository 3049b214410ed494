/*
 * Exposes one step of an ME_Custom sequence as a bindable row. The constructor fixes the step
 * index and computes its displayed interval. Name and Status read pk's key and up/down arrays on
 * each access.
 */
using RenraDex.Helpers;
using System.ComponentModel;

namespace RenraDex.Keyboard.Pro17
{
    public class ME_CustomStep : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;


        internal void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private ME_Custom pk;
        private int curstep;
        private int _Step = 0;
        private string _interval;
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.pk = pk;
            this.curstep = curstep;
            // Step is the 1-based display number, so curstep 0 shows as 1.
            Step = this.curstep + 1;
            if (isSumDelay)
            {
                // With isSumDelay, delay holds running totals, so the interval is the gap from the
                // previous step: delay {10, 25, 40} at curstep 2 gives 40 - 25 = 15. Step 0 uses
                // its own total.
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
        public int Step { get { return _Step; } set { _Step = value; } }
        public string Name { get { return ME_list.keyStr[pk.row[curstep], pk.col[curstep]]; } }
        /// <summary>
        /// A status of 1 shows a down arrow; any other value shows an up arrow.
        /// </summary>
        public string Status { get { return pk.status[curstep] == 1 ? "↓" : "↑"; } }

        public string Interval { get { return this._interval; } set { this._interval = value; this.OnPropertyChanged("Interval"); } }

    }




}
