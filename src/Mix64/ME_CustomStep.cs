/*
 * Presents one step of an ME_Custom sequence for display. It gives the 1-based step number, the
 * key name from ME_list, a press or release label, and the delay as text.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.Mix64
{
    public class ME_CustomStep : INotifyPropertyChanged
    {
        public ME_CustomStep(ME_Custom pk, int curstep,bool isSumDelay)
        {
            this.Pk = pk;
            this.Curstep = curstep;
            this.Step = Curstep + 1;
            if (isSumDelay)
            {
                // With summed delays, each stored value is a running total, so the shown interval
                // is the difference from the previous step. For delays {10, 30, 45}, step index 2
                // shows 15.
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

        public event PropertyChangedEventHandler PropertyChanged;

        private ME_Custom Pk;
        private int Curstep;
        private int _Step;

        public int Step
        {
            get { return _Step; }
            set
            {
                _Step = value;
            }
        }
        public string Name
        {
            get
            {
                // Row indexes the first dimension and column the second, so row must be below 5
                // and column below 14.
                return ME_list.keyStr[this.Pk.row[Curstep], this.Pk.col[Curstep]];
            }
        }
        public string Status
        {
            get
            {
                // A status of 1 means press. Any other value is shown as release.
                if (this.Pk.status[Curstep] == 1)
                    return "[按下]";
                else
                    return "[抬起]";
            }
        }


        private string _Interval;
        public string Interval
        {
            get
            {
                return this._Interval;
            }
            // Only the display text changes; the value is not written back to Pk.delay.
            set
            {
                this._Interval = value;
                this.OnPropertyChanged("Interval");
            }
        }
        internal void OnPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
