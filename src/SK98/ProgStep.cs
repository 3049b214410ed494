/*
 * Wraps one step of a shared ProgKey for data binding, exposing a 1-based step number, a display
 * name, an UP/DOWN status and an editable interval. Reads and the interval setter go straight to
 * the ProgKey arrays at curstep. Only interval writes raise PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.SK98
{
    public class ProgStep : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        internal void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        private ProgKey pk;
        private int curstep;

        public ProgStep(ProgKey pk, int curstep)
        {
            this.pk = pk;
            this.curstep = curstep;
            // Shown as 1-based, so array index 0 appears as step 1.
            Step = this.curstep + 1;
        }
        
        private int _step;
        public int Step
        {
            get { return _step; }
            set { _step = value; }
        }
        public string Name
        {
            get {
                // Type 0 looks up keyStr by the stored row and column, and type 1 looks up
                // mouseStr by button code. Any other type throws.
                if (pk.type[curstep] == 0)
                    return KeyList.keyStr[pk.keyRow[curstep], pk.keyCol[curstep]];
                else if (pk.type[curstep] == 1)
                    return KeyList.mouseStr[pk.mouseButton[curstep]];
                else
                    throw new Exception("prog key type Error!!");
            }
        }

        public string Status
        {
            get { 
                // Only status 1 reads as DOWN; every other value, including 0, reads as UP.
                if (pk.status[curstep] == 1)
                    return "DOWN";
                else
                    return "UP";
            }
        }

        public string Interval
        {
            get { return pk.interval[curstep].ToString(); }
            set { 
                // Convert.ToUInt16 throws on non-numeric text or values above 65535, so intervals
                // set through this property never exceed 65535 even though the array holds uint.
                pk.interval[curstep] = Convert.ToUInt16(value);
                NotifyPropertyChanged("Interval");
            }
        }
    }
}
