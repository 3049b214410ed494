/*
 * Holds the data for per-key colours and key-down/key-up step sequences on a keyboard laid out as
 * 5 rows by 15 columns. MixEnter owns a grid of ME_Key entries. Each ME_Key has mode and colour
 * bytes and an optional ME_Custom, which stores its steps as parallel arrays of delay, column, row
 * and status. ME_CustomStep wraps one step of such a sequence for display. It turns the step's row
 * and column into a key label through ME_list.keyStr, and its delay into an interval string.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.IFD68
{
    public class ME_list
    {
        /// <summary>
        /// Indexed [row, column]: 5 rows of 15 labels, so keyStr[1, 2] is "W". The order is the
        /// reverse of MixEnter.key, which is indexed [column, row].
        /// </summary>
        public static readonly string[,] keyStr = {
            { "ESC", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "+", "Backspace", "Del" },
            { "Tab", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "]", "\\", "°" },
            { "Caps","A","S","D","F","G","H","J","K","L",";","'","","Shift","↑" },
            { "Shift","","Z","X","C","V","B","N","M",",",".","/","Shift","↑","End" },
            { "Ctrl","Win","Alt","","","","Spacebar","","","Alt","Fn","Ctrl","←","↓","→" }
        };
    }

    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    [Serializable]
    public class ME_Custom
    {
        /// <summary>
        /// Named cap for the step count; nothing in this class checks step against it.
        /// </summary>
        public const int MAX_STEP = 800;

        public byte isMulti;
        public byte isRoll;
        /// <summary>
        /// Number of entries in the four parallel arrays below; Clone copies those arrays only when
        /// this is above zero.
        /// </summary>
        public UInt16 step;
        public UInt32 rollDelay;
        /// <summary>
        /// Parallel arrays: entry i of delay, col, row and status together describe step i.
        /// ME_CustomStep.Status reads a status of 1 as key-down and any other value as key-up.
        /// ME_CustomStep can read delay either as per-step values or as a running total.
        /// </summary>
        public UInt32[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;

        public int downCnt;
        public int upCnt;

        /// <summary>
        /// Sizes the four arrays to step entries but does not assign the step field, which stays 0.
        /// Clone on such an object copies no arrays until step is set.
        /// </summary>
        public ME_Custom(UInt16 step)
        {
            this.delay = new UInt32[step];
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];
        }

        /// <summary>
        /// Leaves every array null; Clone uses this and fills the arrays only when step &gt; 0.
        /// </summary>
        public ME_Custom()
        {
        }

        /// <summary>
        /// Array.Clone gives the copy its own arrays. Their elements are value types, so changing
        /// the copy's steps leaves this object's steps unchanged.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom custom = new ME_Custom();
            custom.isMulti = isMulti;
            custom.isRoll = isRoll;
            custom.rollDelay = rollDelay;
            custom.step = step;
            // With step 0 the copy keeps null arrays, and Clone is never called on arrays that may
            // be null.
            if (step > 0)
            {
                custom.delay = (UInt32[])this.delay.Clone();
                custom.col = (byte[])col.Clone();
                custom.row = (byte[])row.Clone();
                custom.status = (byte[])status.Clone();
            }

            return custom;
        }
    }

    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        private byte isDisplayRGB;
        private byte reserved;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        /// <summary>
        /// Null after construction; a key holds a sequence only once one is assigned.
        /// </summary>
        public ME_Custom custom;

        public ME_Key()
        {

        }
    }

    [Serializable]
    public class MixEnter
    {
        public UInt32 allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        /// <summary>
        /// Indexed [column, row], the reverse of ME_list.keyStr's [row, column].
        /// </summary>
        public ME_Key[,] key;


        public MixEnter()
        {
            // Fills every cell, so no entry of key is null, while each ME_Key's custom stays null.
            key = new ME_Key[15, 5];        //open for keyboard size and positions
            for (int col = 0; col < 15; col++)
            {
                for (int row = 0; row < 5; row++)
                {
                    key[col, row] = new ME_Key();
                }
            }
        }
    }

    public class ME_CustomStep: INotifyPropertyChanged
    {
        private ME_Custom custom;
        private int curStep;
        private int step;
        private string interval;

        /// <summary>
        /// isSumDelay means delay holds a running total, so the step's interval is its difference
        /// from the previous entry. With delay {100, 250, 400}, curstep 1 gives "150" and curstep 0
        /// gives "100". Otherwise delay[curstep] is shown as it is. curstep must be a valid index
        /// into delay.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.custom = pk;
            this.curStep = curstep;
            // One-based number shown for the zero-based curStep.
            this.Step = curStep + 1;

            if (isSumDelay)
            {
                if (curstep > 0)
                {
                    this.Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                }
                else
                {
                    this.Interval = (pk.delay[curstep]).ToString();
                }
            }
            else
            {
                this.Interval = (pk.delay[curstep]).ToString();
            }
        }

        public int Step
        {
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }

        public string Name
        {
            get
            {
                // Looks up the label from the step's row and column, so row 2, col 1 gives "A".
                // Row must stay within 0–4 and column within 0–14, or the lookup throws
                // IndexOutOfRangeException.
                return ME_list.keyStr[this.custom.row[curStep], this.custom.col[curStep]];
            }
        }

        public string Status
        {
            get
            {
                if (this.custom.status[curStep] == 1)
                {
                    return "Down";
                }
                else
                {
                    return "Up";
                }
            }
        }

        public string Interval
        {
            get
            {
                return this.interval;
            }
            set
            {
                this.interval = value;
                this.NotifyPropertyChanged("IF68ME_Interval");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

    }

}
