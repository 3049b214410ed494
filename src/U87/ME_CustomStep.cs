/*
 * Presents one step of an ME_Custom sequence as bindable row data: a 1-based step number, the key
 * name, Down or Up, and the interval text. The interval is computed once in the constructor.
 * Setting it only replaces the string and notifies, without writing anything back to the
 * ME_Custom.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.U87 {
    public class ME_CustomStep:INotifyPropertyChanged {
        private ME_Custom custom;
        private int curStep=0;
        private int step=0;
        private string interval;

        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string propertyName) {
            if(PropertyChanged!=null) {
                PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
            }
        }

        public ME_CustomStep(ME_Custom pk,int curstep,bool isSumDelay) {
            this.custom=pk;
            this.curStep=curstep;
            this.Step=this.curStep+1;
            // With summed delays each entry is cumulative, so the interval is the gap to the
            // previous step. For example, delays 100 then 250 give step 1 an interval of 150,
            // while step 0 shows its own value.
            if(isSumDelay) {
                if(curstep>0) {
                    this.Interval=(pk.delay[curstep]-pk.delay[curstep-1]).ToString();
                }
                else {
                    this.Interval=pk.delay[curstep].ToString();
                }
            }
            else {
                this.Interval=pk.delay[curstep].ToString();
            }
        }

        public int Step { get { return step; } set { this.step=value; } }
        public string Name {
            get {
                return RenraDex.Keyboard.U87.ME_list.keyStr[this.custom.row[this.curStep],this.custom.col[this.curStep]];
            }
        }
        public string Status {
            get {
                if(custom.status[curStep]==1) {
                    return "Down";
                }
                return "Up";
            }
        }
        public string Interval {
            get { return interval; }
            set { this.interval=value; OnPropertyChanged("Interval"); }
        }
    }
}
