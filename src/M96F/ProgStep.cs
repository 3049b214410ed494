/*
 * Presents single steps of a ProgKey or of an ME_Custom as objects whose properties give the step
 * number, name, status mark and interval. Both classes raise PropertyChanged when Interval is set.
 * ProgStep reads and writes the shared ProgKey arrays at its index, so its edits land in the
 * source. ME_CustomStep instead computes its interval text once, in the constructor, and keeps it
 * apart from the ME_Custom data.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.M96F
{
    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private ProgKey pgKey;        
        private int index;
        private int _step;

        /// <summary>
        /// The 1-based position for display, set to index + 1.
        /// </summary>
        public int Step { get { return _step; } set { _step = value; } }
        public string Name
        {
            get
            {
                // type 0 names a key from KeyList.keyStr and type 1 a mouse button from mouseStr.
                // Any other type throws.
                if (pgKey.type[index] == 0)
                {
                    return KeyList.keyStr[pgKey.keyRow[index], pgKey.keyCol[index]];
                }
                else if(pgKey.type[index] == 1)
                {
                    return KeyList.mouseStr[pgKey.mouseButton[index]];
                }
                throw new Exception("Unknown step type.");
            }
        }

        public string Status
        {
            get
            {
                // status 1 shows a hollow circle; every other value shows a filled one.
                if(pgKey.status[index] == 1)
                {
                    return "○";
                }
                return "●";
            }
        }

        public string Interval
        {
            get
            {
                return pgKey.interval[index].ToString();
            }
            set
            {
                // Writes straight into the shared ProgKey. Text that is not a whole number from 0
                // to 65535 makes Convert.ToUInt16 throw before anything changes, and a null string
                // stores 0.
                pgKey.interval[index] = Convert.ToUInt16(value);
                OnPropertyChanged("Interval");                
            }
        }

        public ProgStep(ProgKey pk, int curstep)
        {
            pgKey = pk;
            this.index = curstep;
            this.Step = index + 1;
        }

        internal void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    public class ME_CustomStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private ME_Custom pgKey;
        private int index;
        private int _step;
        private string _interVal;

        public int Step { get { return _step; } set { _step = value; } }
        public string Name
        {
            get
            {
                // Looks up ME_list.keyStr using [row, col] taken from this step's entries in the
                // parallel arrays.
                return ME_list.keyStr[pgKey.row[index], pgKey.col[index]];
            }
        }

        public string Status
        {
            get 
            {
                if (pgKey.status[index] == 1)
                {
                    return "○";
                }
                return "●";
            }
        }

        public string Interval
        {
            get
            {
                // The value is held locally. Setting it raises PropertyChanged but never changes
                // pk.delay.
                return _interVal;
            }
            set
            {
                _interVal = value;
                OnPropertyChanged("Interval");
            }
        }

        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            pgKey = pk;
            this.index = curstep;
            Step = index + 1;
            // With isSumDelay the delays are read as running totals, so a step's interval is its
            // difference from the previous total. For example, delays 100, 250, 450 give 200 at
            // index 2. The first step uses its delay as is.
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

        internal void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
