/*
 * Presents one step of a prog_key macro as a row of display values. Name, Status and Interval read
 * the shared prog_key's arrays at index prog_id. Setting Interval writes into that same object, so
 * the edit reaches the macro itself. Step holds the 1-based position.
 */
using Helpers;
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.MOON65
{
    public class prog_step : INotifyPropertyChanged
    {
        private prog_key value;             /* 宏的值 */
        private int prog_id;
        private int endstep;
        public String Name { 
            get {
                // Type 0 looks up a key label and type 1 a mouse label. Any other type throws.
                if (value.type[prog_id] == 0)
                    return KeyList.KEY_CHAR_LIST[value.key_row[prog_id], value.key_col[prog_id]];
                else if (value.type[prog_id] == 1)
                    return KeyList.MOUSE_CHAR_LIST[value.ms_button[prog_id]];
                else
                    throw new Exception("prog_step:宏类型错误");
            } }
        public string Status { get { if (value.status[prog_id] == 1) return "是"; else return "否"; } }
        /// <summary>
        /// Uses Convert.ToUInt16, so non-numeric text throws FormatException and "70000" throws
        /// OverflowException.
        /// </summary>
        public string Interval { get { return value.interval[prog_id].ToString(); } set { this.value.interval[prog_id] = Convert.ToUInt16(value); OnPropertyChanged("Interval"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string PropertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        public prog_step(prog_key pk, int curstep)
        {
            value = pk;
            prog_id = curstep;
            // Step is one higher than the index, so step index 0 shows as 1.
            Step = prog_id + 1;
        }

        public int Step { get { return endstep; } set { endstep = value; } }
    }
}
