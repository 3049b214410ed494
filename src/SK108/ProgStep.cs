/*
 * Presents one step of a ProgKey as a bindable row that reads and writes the ProgKey's arrays
 * directly, so edits made through Interval change the shared sequence. Step is the 1-based
 * position, set once from curstep.
 */
using System;
using System.ComponentModel;
using Strings = ObfuscatorRuntime.HiddenStrings;

namespace RenraDex.Keyboard.SK108
{
    public class ProgStep : INotifyPropertyChanged
    {
        private ProgKey pk;
        private int curstep;
        private int step;

        public ProgStep(ProgKey pk, int curstep)
        {
            this.pk = pk;
            this.curstep = curstep;
            this.Step = this.curstep + 1;
        }

        public int Step
        {
            get
            {
                return this.step;
            }

            set
            {
                this.step = value;
            }
        }

        public string Name
        {
            get
            {
                // type selects the lookup: 0 reads a keyboard label by row and column, 1 reads a
                // mouse label by button index, and any other value throws.
                if (this.pk.type[this.curstep] == 0)
                    return KeyList.keyStr[this.pk.keyRow[this.curstep], this.pk.keyCol[this.curstep]];
                if (this.pk.type[this.curstep] == 1)
                    return KeyList.mouseStr[this.pk.mouseButton[this.curstep]];
                throw new Exception(Strings.Get(20134));
            }
        }

        public string Status
        {
            get
            {
                if (this.pk.status[this.curstep] == 1)
                    return Strings.Get(20174);
                return Strings.Get(20184);
            }
        }

        public string Interval
        {
            get
            {
                return this.pk.interval[this.curstep].ToString();
            }

            set
            {
                // Convert.ToUInt16 limits values to 0 to 65535 even though the array holds uint:
                // "70000" or "-1" throws OverflowException, non-numeric text throws
                // FormatException, and null stores 0. The change event fires only after the write
                // succeeds.
                this.pk.interval[this.curstep] = (uint)Convert.ToUInt16(value);
                this.OnPropertyChanged(Strings.Get(20198));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
            if (propertyChangedEventHandler == null)
                return;
            propertyChangedEventHandler((object)this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
