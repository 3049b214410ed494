/*
 * Wraps one step of an ME_Custom as a display row. The constructor fixes a 1-based step number and
 * an interval text taken from the delay array, while Name and Status are read from the wrapped
 * object on every get. Only Interval raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RenraDex.Keyboard.Pro64
{
    public class ME_CustomStep : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler __propertyChangedEventHandler;
        private ME_Custom mec;
        private int curstep;
        private int _Step;
        private string _Interval;

        internal void OnPropertyChanged(string propertyName)
        {
            if (this.__propertyChangedEventHandler != null)
            {
                this.__propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free subscribe: it combines with a snapshot and stores the result only if
                // the field still holds that snapshot. If another thread swapped the field first,
                // CompareExchange returns the newer value and the loop retries against it.
                PropertyChangedEventHandler propertyChangedEventHandler = this.__propertyChangedEventHandler;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.__propertyChangedEventHandler, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this.__propertyChangedEventHandler;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.__propertyChangedEventHandler, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
        }
        /// <summary>
        /// curstep must be a valid index into pk.delay, pk.row, pk.col and pk.status. pk is kept by
        /// reference, so later edits to it show through Name and Status.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.mec = pk;
            this.curstep = curstep;
            Step = this.curstep + 1;
            // With isSumDelay the delays are treated as running totals, and the interval is the
            // gap to the previous step: delay {100, 250, 400} at curstep 2 gives "150". Step 0 has
            // no predecessor and shows its own value.
            if (isSumDelay)
            {
                if (curstep > 0)
                    Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                else
                    Interval = pk.delay[curstep].ToString();
            }
            else
                Interval = pk.delay[curstep].ToString();
        }
        public int Step
        {
            get { return _Step; }
            set { _Step = value; }
        }
        public string Name { get { return ME_list.keyStr[mec.row[curstep], mec.col[curstep]]; } }

        public string Status
        {
            // Only a status byte of exactly 1 selects the first text; every other value selects
            // the second.
            get { if (mec.status[curstep] == 1) return ObfuscatorRuntime.HiddenStrings.Get(20174); else return ObfuscatorRuntime.HiddenStrings.Get(20184); }
        }

        public string Interval
        {
            get { return _Interval; }
            set
            {
                _Interval = value;
                this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20198));
            }
        }
    }
}
