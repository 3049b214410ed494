/*
 * Presents one step of a ProgKey as bindable row data. It reads the step's arrays by its
 * zero-based index, while Step shows the same position 1-based. Unlike the other display fields,
 * Interval writes straight back into the ProgKey and raises PropertyChanged.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.U87 {
    public class ProgStep : INotifyPropertyChanged {
        private ProgKey progKey;
        private int curStep=0;
        private int step=0;

        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string propertyName) {
            if(PropertyChanged!=null) {
                PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
            }
        }

        public ProgStep(ProgKey pk,int curstep) {
            this.progKey=pk;
            this.curStep=curstep;
            this.Step=this.curStep+1;
        }

        public int Step { get { return step; } set { this.step=value; } }
        public string Name {
            get {
                // The type byte picks the name table; any value other than KEY or MOUSE throws.
                if(progKey.type[curStep]==(byte)KEY_TYPE.KEY) {
                    return KeyList.keyStr[progKey.keyRow[curStep],progKey.keyCol[curStep]];
                }
                else if(progKey.type[curStep]==(byte)KEY_TYPE.MOUSE) {
                    return KeyList.mouseStr[progKey.mouseButton[curStep]];
                }
                throw new System.Exception("Get name error in progstep");
            }
        }
        public string Status {
            get {
                if(progKey.status[curStep]==1) {
                    return "Down";
                }
                return "Up";
            }
        }
        public string Interval {
            get { return this.progKey.interval[curStep].ToString();  }
            // Convert.ToUInt16 throws FormatException on non-numeric text and OverflowException
            // outside 0 to 65535, before anything is stored; a null string stores 0.
            set { this.progKey.interval[this.curStep]=System.Convert.ToUInt16(value); this.OnPropertyChanged("Interval"); }
        }
    }
}
