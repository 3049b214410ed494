/*
 * Presents one step of an ME_Custom sequence as a bindable row. Step is its 1-based number, and
 * Name looks up a label in ME_list.keyStr from the step's row and column. Status picks one of two
 * strings from the status byte, and Interval holds the step's delay as text. The delay is read
 * once, in the constructor, and PropertyChanged fires only when Interval is set.
 */
using System.ComponentModel;
using Strings = ObfuscatorRuntime.HiddenStrings;

namespace RenraDex.Keyboard.SK108
{
    public class ME_CustomStep : INotifyPropertyChanged
    {
        private ME_Custom mec;
        private int curstep;
        private int step;

        /// <summary>
        /// With isSumDelay, delay values are treated as running totals, so a step shows its gap
        /// from the previous one: delays {100, 250} give "100" for step 0 and "150" for step 1;
        /// without it the raw value is shown.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.mec = pk;
            this.curstep = curstep;
            this.Step = this.curstep + 1;
            if (isSumDelay == true)
            {
                if (curstep > 0)
                    this.Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                else
                    this.Interval = pk.delay[curstep].ToString();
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
            get { return ME_list.keyStr[mec.row[this.curstep], mec.col[this.curstep]]; }
        }

        public string Status
        {
            get
            {
                if (mec.status[this.curstep] == 1)
                    return Strings.Get(20174);
                return Strings.Get(20184);
            }
        }

        string interval;
        public string Interval
        {
            get { return interval; }
            set
            {
                // Only this string changes; mec.delay is not written back.
                interval = value;
                this.OnPropertyChanged(Strings.Get(20198));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot cause a null dereference.
            PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
            if (propertyChangedEventHandler == null)
                return;
            propertyChangedEventHandler((object)this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
