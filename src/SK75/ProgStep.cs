/*
 * Presents one step of a ProgKey as a bindable row: it keeps a reference to the ProgKey and a
 * 0-based step index, and each property reads the ProgKey's parallel arrays at that index on every
 * call. Writing Interval converts the text and stores it back into the ProgKey, so edits made
 * through this object change the shared program.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.SK75
{
    public class ProgStep : INotifyPropertyChanged 
    {
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private int step;
        public int Step
        {
            get { return step; }
            set { step = value; }
        }

        public string Name
        {
            get
            {
                // Type 0 names a key from its row and column and type 1 a mouse button; any other
                // type throws.
                if (myProg.type[nowStep] == 0)
                {
                    return KeyList.keyStr[myProg.keyRow[nowStep], myProg.keyCol[nowStep]];
                }
                else if (myProg.type[nowStep] == 1)
                {
                    return KeyList.mouseStr[myProg.mouseButton[nowStep]];
                }
                else
                {
                    throw new Exception("ArgumentException");
                }
            }
        }

        public string Status
        {
            get
            {
                if (myProg.status[nowStep] == 1)
                {
                    return "Down";
                }
                return "Up";
            }
        }

        public string Interval
        {
            get { return myProg.interval[nowStep].ToString(); }
            set 
            {
                // Convert.ToUInt16 throws for non-numeric text or values outside 0 to 65535, and
                // the event is raised only after the store succeeds.
                myProg.interval[nowStep] = Convert.ToUInt16(value);
                OnPropertyChanged("Interval");
            }
        }

        private ProgKey myProg;
        private int nowStep;

        public ProgStep(ProgKey pk, int curstep)
        {
            myProg = pk;
            nowStep = curstep;
            this.Step = nowStep + 1;
        }
    }
}
