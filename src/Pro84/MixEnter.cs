/*
 * Models a whole-board setup and the rows of a step list. MixEnter carries board-wide settings and
 * a grid of ME_Key objects. The constructor fills the grid, so no cell starts null. ME_CustomStep
 * wraps one step of an ME_Custom and exposes its key name, direction and interval for binding. It
 * raises PropertyChanged only when Interval is set.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.Pro84
{
    [Serializable]
    public class MixEnter
    {
        public uint allStep;

        public byte entireMode;

        public byte entireCustomRGB;

        public byte entireR;

        public byte entireG;

        public byte entireB;

        public ME_Key[,] key;

        public MixEnter()
        {
            // The first dimension has 15 entries and the second has 6, which is the reverse of
            // ME_list.keyStr's 6 rows by 15 columns.
            key = new ME_Key[15, 6];
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    key[i, j] = new ME_Key();
                }
            }
        }
    }

    public class ME_CustomStep : INotifyPropertyChanged
    {
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            pk2 = pk;
            step_cur = curstep;
            // Step is the one-based number of the zero-based index, so curstep 0 shows as 1.
            Step = step_cur + 1;
            // With isSumDelay, the delays are treated as running totals and the interval is the
            // gap from the previous step. For example, with delay {100, 250, 400}, curstep 2 gives
            // "150" and curstep 0 gives "100". Without isSumDelay, the stored delay is shown as it
            // is.
            if (isSumDelay)
            {
                if (curstep > 0)
                {
                    Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                    return;
                }
                Interval = pk.delay[curstep].ToString();
                return;
            }
            Interval = pk.delay[curstep].ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public int Step { get; set; }

        public string Name
        {
            get
            {
                // Read live from the shared ME_Custom, so later changes to row or col show up
                // here, but no change notice is raised for them.
                return ME_list.keyStr[pk2.row[step_cur], pk2.col[step_cur]];
            }
        }

        public string Status
        {
            get
            {
                // Any status value other than 1 reads as "Up".
                if (pk2.status[step_cur] == 1) { return "Down"; }
                return "Up";
            }
        }

        public string Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
                this.OnPropertyChanged("Interval");
            }
        }

        private ME_Custom pk2;

        private int step_cur;

        private string interval;
    }
}
