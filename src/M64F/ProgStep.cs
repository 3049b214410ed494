/*
 * Exposes one step of a ProgKey macro as bindable properties: a name, a press or release status,
 * and an interval. Name picks the keyboard or mouse table by the step's type. Unlike
 * ME_CustomStep, Interval reads and writes pk.interval directly, so an edit changes the shared
 * ProgKey and then raises PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.M64F
{
    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private ProgKey pk;
        private int curstep;

        public ProgStep(ProgKey pk, int curstep)
        {
            this.pk = pk;
            this.curstep = curstep;
            this.Step = this.curstep + 1;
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
                // Type 0 is a keyboard key and type 1 is a mouse button; any other type throws
                // instead of returning a name.
                if (pk.type[curstep] == 0)
                    return KeyList.keyStr[pk.keyRow[curstep], pk.keyCol[curstep]];
                else if (pk.type[curstep] == 1)
                    return KeyList.mouseStr[(int)pk.mouseButton[curstep]];
                else
                    throw (new Exception("Key类型不匹配"));
            }
        }
        public string Status
        {
            get
            {
                if (pk.status[curstep] == 1)
                    return "按下";
                else
                    return "抬起";
            }

        }

        public string Interval
        {
            get
            {
                return pk.interval[curstep].ToString();
            }
            set
            {
                // Text that is not a number throws FormatException, and a value outside 0 to 65535
                // throws OverflowException, leaving pk unchanged with no event raised; a null
                // string is stored as 0.
                pk.interval[curstep] = Convert.ToUInt16(value);
                OnPropertyChanged("Interval");
            }
        }

    }
}
