/*
 * Wraps one step of a ProgKey as a bindable row. It keeps a reference to the shared ProgKey and a
 * zero-based index. Each property reads or writes that index in the ProgKey arrays, so edits land
 * directly in the sequence object.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.Pro17
{
    public class ProgStep : INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        ProgKey thisProgKey;
        int curstep;
        public ProgStep(ProgKey pk, int curstep)
        {
            this.thisProgKey = pk;
            this.curstep = curstep;
            // Step is shown one-based, so curstep 0 gives Step 1.
            this.Step = this.curstep + 1;
        }

        int step;
        public int Step
        {
            get { return step; }
            set { step = value; }
        }

        public string Name
        {
            get
            {
                // Type 0 looks up the key label by row and column in KeyList.keyStr, and type 1
                // looks up the mouse label by button index in KeyList.mouseStr. Any other type
                // throws.
                if (thisProgKey.type[curstep] == 0)
                    return KeyList.keyStr[thisProgKey.keyRow[curstep], thisProgKey.keyCol[curstep]];
                else if (thisProgKey.type[curstep] == 1)
                    return KeyList.mouseStr[thisProgKey.mouseButton[curstep]];
                else
                    throw new Exception(StringPool.Get(20134));
            }
        }

        public string Status
        {
            get
            {
                if (thisProgKey.status[curstep] == 1)
                    return StringPool.Get(20174);
                else
                    return StringPool.Get(20184);
            }
        }

        public string Interval
        {
            get
            {
                return thisProgKey.interval[curstep].ToString();
            }
            set
            {
                // Convert.ToUInt16 throws on non-numeric text or on values above 65535, so the
                // change event fires only after a successful store.
                thisProgKey.interval[this.curstep] = Convert.ToUInt16(value);
                this.OnPropertyChanged(StringPool.Get(20198));
            }
        }
    }
}
