/*
 * Exposes one step of a ProgKey macro for data binding, reading that step's fields from the shared
 * arrays each time a property is read. Interval writes back into the same macro, so edits reach
 * the ProgKey directly.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.XKL68
{
    #region 绑定数据类
    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;//提供绑定接口

        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        ProgKey prog;
        int index;
        private int m_step;

        /// <summary>
        /// curstep is zero-based and not range-checked; Step shows it one-based, so step 0 displays
        /// as 1.
        /// </summary>
        public ProgStep(ProgKey pk, int curstep)
        {
            prog = pk;
            index = curstep;
            Step = index + 1;
        }

        public int Step
        {
            get { return m_step; }
            set { m_step = value; }
        }

        public string Name
        {
            get
            {
                // Type 0 reads a key name, type 1 reads a mouse button name, and any other value
                // throws.
                if (prog.type[index] == 0)
                    return KeyList.keyStr[prog.keyRow[index], prog.keyCol[index]];
                else if (prog.type[index] == 1)
                    return KeyList.mouseStr[prog.mouseButton[index]];
                else
                    throw new Exception("您尝试的鼠标/键盘类型错误,超范围");
            }
        }

        public string Status
        {
            get
            {
                // Only status 1 shows as pressed; every other value shows as released.
                if (prog.status[index] == 1)
                    return "按下";
                return "释放";
            }
        }

        public string Interval
        {
            get { return prog.interval[index].ToString(); }
            set
            {
                // Text that is not a number or is above 65535, such as "70000", throws; a null
                // string stores 0.
                prog.interval[index] = Convert.ToUInt16(value);
                OnPropertyChanged("Interval");
            }
        }
    }
    #endregion
}
