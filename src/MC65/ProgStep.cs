/*
 * Presents one step of a ProgKey recording as a bindable row: a 1-based step number, the key or
 * mouse-button name, press or release status, and an editable interval. It keeps a reference to
 * the ProgKey, so reads reflect its current arrays and interval edits are written straight back
 * into it.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.MC65
{
    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ProgStep(ProgKey pk, int curstep)
        {
            _progkey = pk;
            _curstep = curstep;
            Step = _curstep + 1;
        }
        
        private Int32 _step;
        public Int32 Step
        {
            get { return _step; }
            set { _step = value; }
        }

        public string Name
        {
            get {
                if (_progkey.type[_curstep] == 0)
                {
                    return KeyList.keyStr[_progkey.keyRow[_curstep], _progkey.keyCol[_curstep]];
                }
                else if (_progkey.type[_curstep] == 1)
                {
                    return KeyList.mouseStr[_progkey.mouseButton[_curstep]];
                }
                else
                {
                    // Step types other than 0 (keyboard) and 1 (mouse) throw here, so a bound list
                    // fails on unknown step data instead of showing a blank name.
                    throw new Exception("ProgStep get Name type undefine");
                }                    
            }
        }

        public string Status
        {
            get
            {
                if (_progkey.status[_curstep] == 1)
                {
                    return "下壓";
                }
                else
                {
                    return "彈起";
                }
            }
        }

        public string Interval 
        {
            get
            {
                return _progkey.interval[_curstep].ToString();
            }
            set
            {
                // Parses the text as an unsigned 16-bit number; non-numeric text or a value
                // outside 0-65535 throws, and the ProgKey entry is then left unchanged.
                _progkey.interval[_curstep] = Convert.ToUInt16(value);
                OnPropertyChanged("EditTime");
            }
        }

        private ProgKey _progkey;
        private Int32 _curstep;
    }
}
