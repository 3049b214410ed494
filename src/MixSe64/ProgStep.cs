/*
 * Presents one step of a ProgKey as a bindable row. It keeps a reference to the ProgKey and the
 * step index, and each property reads or writes that step's entry in the ProgKey's parallel
 * arrays, so edits go straight into the shared program.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.MixSe64
{
    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ProgKey p_temp_key;
        private int p_temp_index;
        private int p_temp_step;
        internal void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public ProgStep(ProgKey pk, int curstep)
        {
            p_temp_key = pk;
            p_temp_index = curstep;
            Step = p_temp_index + 1;
        }

        public int Step
        {
            get
            {
                return p_temp_step;
            }
            set
            {
                p_temp_step = value;
            }
        }
        public string Name
        {
            get
            {
                // A KEY step shows its keyStr label and a MOUSE step its mouseStr label; any other
                // type throws.
                if (p_temp_key.type[p_temp_index] == (byte)KEY_TYPE.KEY)
                {
                    return KeyList.keyStr[p_temp_key.keyRow[p_temp_index], p_temp_key.keyCol[p_temp_index]];
                }
                else if (p_temp_key.type[p_temp_index] == (byte)KEY_TYPE.MOUSE)
                {
                    return KeyList.mouseStr[p_temp_key.mouseButton[p_temp_index]];
                }
                else
                    throw new Exception("KEY ERR");
            }
        }
        public string Status
        {
            get
            {
                return p_temp_key.status[p_temp_index] == (byte)KEY_DEV_ACT.DOWN ? "Down" : "Up";
            }
        }
        public string Interval
        {
            get
            {
                return p_temp_key.interval[p_temp_index].ToString();
            }
            set
            {
                // Convert.ToUInt16 throws on text that is not a number or lies outside 0 to 65535,
                // leaving the stored interval unchanged and raising no event; null converts to 0.
                p_temp_key.interval[p_temp_index] = Convert.ToUInt16(value);
                OnPropertyChanged("Interval");
            }
        }

    }
}
