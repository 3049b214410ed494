using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.IFD68
{
    /// <summary>
    /// Binds one macro step to an editing grid. It reads and writes the ProgKey arrays at a fixed
    /// index, so edits go straight into the shared ProgKey.
    /// </summary>
    public class ProgStep : INotifyPropertyChanged
    {
        #region 添加先关代码
        public event PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        private ProgKey mProgKey;
        private int index;
        private int displayStep;
        /// <summary>
        /// curstep is a zero-based array index. Step shows it one-based, so index 0 displays as 1.
        /// </summary>
        public ProgStep(ProgKey pk, int curstep)
        {
            this.mProgKey = pk;
            this.index = curstep;
            this.displayStep = index + 1;
        }
        /// <summary>
        /// Setting Step only changes the displayed number. It does not change which array entry
        /// this object reads, and it raises no change notice.
        /// </summary>
        public int Step
        {
            get { return displayStep; }
            set { displayStep = value; }
        }

        /// <summary>
        /// type 0 looks up keyStr[row, col]. type 1 looks up mouseStr[mouseButton]. Any other type
        /// throws. Out-of-range stored values throw IndexOutOfRangeException.
        /// </summary>
        public string Name
        {
            get
            {
                if (mProgKey.type[index] == 0)
                    return KeyList.keyStr[mProgKey.keyRow[index], mProgKey.keyCol[index]];
                else if (mProgKey.type[index] == 1)
                    return KeyList.mouseStr[mProgKey.mouseButton[index]];
                else throw new Exception("未知的按键类型");
            }
        }
        /// <summary>
        /// Only a status of 1 reads as pressed. Every other value reads as released.
        /// </summary>
        public string Status
        {
            get
            {
                return mProgKey.status[index] == 1 ? "按下" : "弹起";
            }
        }
        public string Interval
        {
            get
            {
                return mProgKey.interval[index].ToString();
            }
            // The stored value is uint, but the input is converted with ToUInt16. So "70000"
            // throws OverflowException, text that is not a number throws FormatException, and the
            // array keeps its old value in both cases. null converts to 0.
            set
            {
                mProgKey.interval[index] = Convert.ToUInt16(value);
                this.NotifyPropertyChanged("Interval");
            }
        }
    }
}
