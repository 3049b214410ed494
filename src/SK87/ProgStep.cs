/*
 * Presents one step of a ProgKey as bindable row data, holding a reference to the ProgKey and a
 * zero-based step index whose properties read the parallel arrays at that index. Step is the index
 * plus one, Name resolves a label through KeyList, and setting Interval writes into the shared
 * ProgKey and raises PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.SK87
{
    public class ProgStep : INotifyPropertyChanged
    {
        //check step data change event.
        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private ProgKey progKey;
        private int curStep;
        private int step;

        public ProgStep(ProgKey pk, int curstep)
        {
            progKey = pk;
            curStep = curstep;
            Step = curStep + 1;
        }

        public int Step
        {
            get
            {
                return step;
            }

            set
            {
                step = value;
            }
        }


        public string Name
        {
            get
            {
                // Type 0 reads keyRow and keyCol as a keyStr cell, type 1 reads mouseButton as a
                // mouseStr index; any other type throws, so reading Name fails for such a step.
                if (progKey.type[curStep] == 0x00)
                {
                    return KeyList.keyStr[progKey.keyRow[curStep], progKey.keyCol[curStep]];
                }
                else if (progKey.type[curStep] == 0x01)
                {
                    return KeyList.mouseStr[progKey.mouseButton[curStep]];
                }
                else
                {
                    throw new Exception("unknow key type.");
                }
            }
        }

        public string Status
        {
            get
            {
                if (progKey.status[curStep] == 0x01)
                    return "按下";
                return "弹起";
            }
        }

        public string Interval
        {
            get
            {
                return progKey.interval[curStep].ToString();
            }
            set
            {
                // Convert.ToUInt16 throws FormatException for non-numeric text and
                // OverflowException above 65535, so intervals set here stay within 0–65535
                // although the array holds UInt32; null text becomes 0.
                progKey.interval[curStep] = System.Convert.ToUInt16(value);
                OnPropertyChanged("Interval");
            }
        }
    }
}
