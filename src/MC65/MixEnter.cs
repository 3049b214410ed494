/*
 * Describes per-key lighting and recorded key-effect data for a grid of keys. MixEnter holds a 16
 * by 5 grid of ME_Key entries plus whole-board mode and color bytes. Each ME_Key may carry an
 * ME_Custom, a recorded sequence kept as parallel arrays of delay, column, row and press status.
 * ME_CustomStep wraps one index of such a sequence for list display, looking up key names in the 5
 * by 16 ME_list.keyStr table.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.MC65
{
    public class ME_list
    {
        /// <summary>
        /// Indexed [row, col] with 5 rows of 16 labels; ME_CustomStep.Name reads it with a step's
        /// row and col, so those must stay within 0-4 and 0-15.
        /// </summary>
        public static readonly string[,] keyStr = new string[,]{
            {"[-]","F11","[\\]","F12","[=]","[Back Space]","[+l]","[/l]","[*l]","[-l]","[Pause]","[Insert]" ,"[Home]","[Page Up]","[Delete]","[End]"},
            {"F10","F1","F2","F3","F4","[Esc]","F5","F6","F7","F8","F9", "[]", "[]","[]", "[]", "[]"},
            {"[]","[~`]","[Tab]","[\\]","[Caps Lock]","[Shift(L)]","[Ctrl(L)]","[Windows(L)]","[Alt(L)]","","1","2","3","4","5","6"},
            {"[]","9","0","[Shift(R)]","[Enter]","[Ctrl(R)]","[Alt(R)]","[Win(R)]","[Fn]","[Menu]","[Backspace]","[]","Q","A","Z","W"},
            {"[]","F","4","5","6","R","T","Y","U","V","B","F","G","H","J","K"},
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
        public const int MAX_STEP = 800;
        public byte isMulti;                    // 按键特效模式为多键模式
        public byte isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
        public UInt32[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;
        public int downCnt;                      // 使用aim file时记录按下次数
        public int upCnt;
        public ME_Custom(ushort step)
        {
            // All four arrays get the same length, and entry i of each describes the same step.
            delay = new UInt32[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }

        /// <summary>
        /// Leaves all four arrays null.
        /// </summary>
        public ME_Custom()
        {

        }

        public ME_Custom Clone()
        {
            ME_Custom newKey = new ME_Custom();
            newKey.isMulti = this.isMulti;
            newKey.isRoll = this.isRoll;
            newKey.rollDelay = this.rollDelay;
            newKey.step = this.step;
            // Arrays are copied only when step is above 0, so cloning an empty sequence yields
            // null arrays even if the source had allocated ones.
            if (step>0)
            {
                newKey.delay = (uint[])this.delay.Clone();
                newKey.col = (byte[])this.col.Clone();
                newKey.row = (byte[])this.row.Clone();
                newKey.status = (byte[])this.status.Clone();
            }
            return newKey;
        }
    }

    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        private byte custom_keyLock_index;
        private byte custom_key_index;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }

    [Serializable]
    public class MixEnter 
    {
        public UInt32 uid;
        public UInt32 allStep;                   //新编辑模式中用到的统计编辑过的按键个数 机制类似MX
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        public ME_Key[,] key;

        public MixEnter()
        {
            uid = 0x00070002;
            // The grid is [16, 5]; each entry starts as a fresh ME_Key whose custom sequence is
            // null.
            key = new ME_Key[16, 5];

            for (int row = 0; row < 16; row++)
            {
                for (int col = 0; col < 5; col++)
                {
                    key[row, col] = new ME_Key();
                }
            }
        }
    }

    public class ME_CustomStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            _custom = pk;
            _curStep = curstep;
            // Step is shown 1-based, so curstep 0 displays as step 1.
            Step = _curStep + 1;
            // With isSumDelay the delay array holds running totals, so the shown interval is the
            // gap to the previous step: delays 10, 25, 40 display as 10, 15, 15.
            if (isSumDelay)
            {
                if (curstep>0)
                    Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                else
                    Interval = pk.delay[curstep].ToString();
            }
            else
            {
                Interval = pk.delay[curstep].ToString();
            }
               
        }

        private Int32 _step;
        public Int32 Step
        {
            get { return _step; }
            set { _step = value; }
        }

        public string Name
        {
            get
            {
                return ME_list.keyStr[_custom.row[_curStep], _custom.col[_curStep]];
            }
        }

        public string Status
        {
            get
            {
                // Status 1 shows as pressed (下壓); any other value shows as released.
                if (_custom.status[_curStep] == 1)
                {
                    return "下壓";
                }
                else
                {
                    return "彈起";
                }
            }
        }

        private string _time;
        public string Interval
        {
            get
            {
                return _time;
            }
            // Only stores the text and raises "EditTime"; the value is not written back into the
            // ME_Custom delay array.
            set
            {
                _time = value;
                OnPropertyChanged("EditTime");
            }
        }

        /// <summary>
        /// Held by reference, so Name and Status read the sequence live and later edits to it show
        /// without rebuilding this row.
        /// </summary>
        private ME_Custom _custom;
        private Int32 _curStep;
    }
}
