/*
 * Presents one step of a ProgKey macro for a bound list: its 1-based number, the key or mouse
 * button name, a press or release label, and the interval. Unlike ME_CustomStep, Interval reads
 * from and writes straight into the shared ProgKey's interval array. Edits made through this
 * object therefore change the macro itself.
 */
using System;
using System.ComponentModel;


namespace RenraDex.Keyboard.Mix64
{

    public class ProgStep : INotifyPropertyChanged
    {
        public ProgStep(ProgKey pk, int curstep)
        {
            this.progKey = pk;
            this.Curstep = curstep;
            this.Step = Curstep + 1;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private ProgKey progKey;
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
                // Type 0 is a keyboard key looked up by row and column, and type 1 is a mouse
                // button. Any other type throws, so binding Name to a step with a bad type fails.
                if (this.progKey.type[Curstep] == 0)
                {
                    return KeyList.keyStr[this.progKey.keyRow[Curstep], this.progKey.keyCol[Curstep]];
                }
                else if (this.progKey.type[Curstep] == 1)
                {
                    return KeyList.mouseStr[this.progKey.mouseButton[Curstep]];
                }
                else
                    throw new Exception("流程类型错误，无法找到对应的按键名");
            }
        }
        public string Status
        {
            get
            {
                if (this.progKey.status[Curstep] == 1)
                    return "[按下]";
                else
                    return "[抬起]";
            }
        }
        public string Interval
        {
            get
            {
                return this.progKey.interval[Curstep].ToString();
            }
            set
            {
                // Convert.ToUInt16 returns 0 for a null string. It throws on non-numeric text, or
                // on numbers outside 0 to 65535, before anything is stored or any notice is
                // raised.
                this.progKey.interval[Curstep] = Convert.ToUInt16(value);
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
