/*
 * Presents one step of a ProgKey program to a bound view. It keeps the shared program and a
 * 0-based step index, exposes a 1-based Step number, and reads the name, press state and interval
 * from the program's per-step arrays. Interval edits are written straight back into those arrays.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.Mix96
{
    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string p)
        {
            if (null != this.PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }

        private ProgKey pk;     // 宏对象
        private int curstep;    // 当前是宏动作的第几个动作，从0开始

        private int step;

        public ProgStep(ProgKey pk, int curstep)
        {
            this.pk = pk;
            this.curstep = curstep;
            this.Step = curstep + 1;
        }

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
                // Type 0 names a keyboard key by row and column, type 1 names a mouse button, and
                // any other type throws.
                if (0 == pk.type[this.curstep])
                {
                    return KeyList.keyStr[pk.keyRow[this.curstep], pk.keyCol[this.curstep]];
                }
                else if (1 == pk.type[this.curstep])
                {
                    return KeyList.mouseStr[pk.mouseButton[this.curstep]];
                }
                else
                {
                    throw new Exception("pk.type 参数错误！");
                }
            }
        }

        public string Status
        {
            get
            {
                if (1 == pk.status[this.curstep])
                {
                    return "按下";
                }
                else
                {
                    return "弹起";
                }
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
                // Convert.ToUInt16 throws on text that is not a number or lies outside 0 to 65535,
                // leaving the stored interval unchanged. A valid value changes the shared ProgKey
                // itself.
                this.pk.interval[this.curstep] = Convert.ToUInt16(value);
                this.OnPropertyChanged("Interval");
            }
        }
    }
}
