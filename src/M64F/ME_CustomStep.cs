/*
 * Wraps one step of an ME_Custom sequence for display: a key name looked up from ME_list.keyStr by
 * the step's row and column, a press or release label, and an interval as text. The interval is
 * worked out once in the constructor and held here, so setting Interval raises PropertyChanged but
 * does not write back into the ME_Custom.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.M64F
{
    public class ME_CustomStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private ME_Custom pk;
        private int curstep;

        public ME_CustomStep(ME_Custom pk, int curstep,bool isSumDelay)
        {
            this.pk = pk;
            this.curstep = curstep;
            Step = curstep + 1;
            // When isSumDelay is set, delay holds running totals, so the gap is the difference
            // from the step before; totals of 100 then 250 give step 2 an interval of "150", and
            // the first step shows its raw value.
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

        private int step;
        public int Step
        {
            get { return step; }
            set
            {
                step = value;
            }
        }

        public string Name
        {
            
            get
            {
                return ME_list.keyStr[pk.row[curstep], pk.col[curstep]];
            }
        }
        public string Status
        {
            get
            {
                // Status 1 gives the press label, and any other value gives the release label.
                if(pk.status[curstep]==1)
                    return "按下";
                else
                    return "抬起";
            }
            
        }

        private string interval;
        public string Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                OnPropertyChanged("Interval");
            }
        }
    }
}
