/*
 * Holds per-step key sequences and the objects that display them. ME_Custom stores a sequence as
 * parallel arrays indexed by step: delay, row, column and press status. ME_CustomStep wraps one
 * step for a bound view, naming its key through the 6-by-18 ME_list.keyStr table and turning
 * delays into interval text. MixEnter holds an 18-by-6 grid of ME_Key objects with whole-board RGB
 * settings and a preset uid. ME_Normal keeps a custom-colour flag with red, green and blue bytes.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.Mix96
{
    public class ME_list
    {
        /// <summary>
        /// Indexed as [row, col], with 6 rows of 18 names; empty strings mark positions that have
        /// no name.
        /// </summary>
        public static readonly string[,] keyStr = new string[,]
            {
                {"N1", "N2", "N3", "N4", "N5", "N6", "N7", "N8","N9","N0","N-","N+","N.","N\r","CL","+|-","/","*"},
	            {"HOME", "PGUP", "成员声道", "声道", "成员EQ", "EQ","", "MUTE*", "VOL-", "VOL+", "PLAY/PAUSE", "LASTSONG", "NEXTSONG", "停止播放", "F10", "UP", "DEL", "F11"}, 
	            {"END", "PGDN", "F1", "F7", "F2", "F8", "F3", "F9","F4","F10","F5","F11","F6","F12",".|Del PrtSc",",|SysRq\r","", ""},
                {"INS", "LEFT", "DOWN", "RIGHT", "F14", "CTRL", "SHIFT","LIGHT","TAB~","`~","CAPS LK","BS"," ","\\|","ALT","LOGO","Fn",""},
                {"","","","","","","","","1!","2@","3#","","5%","6^","7&","8*","9(","0)"},
			    {"","","","","","","","","","F2","F3","F4","F5","F6","F7","F8","F9",""}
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

        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public UInt32 rollDelay;
        public UInt32[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;
        public int downCnt;// 按下的数目
        public int upCnt;// 弹起的数目

        /// <summary>
        /// Allocates the four per-step arrays with the given length, all zeroed; index i of each
        /// array describes step i.
        /// </summary>
        public ME_Custom(ushort step)
        {
            this.delay = new UInt32[step];
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];
        }

        public ME_Custom()
        {
        }

        public ME_Custom Clone()
        {
            ME_Custom me = new ME_Custom();
            me.isMulti = this.isMulti;
            me.isRoll = this.isRoll;
            me.rollDelay = this.rollDelay;
            me.step = this.step;
            // With step 0 the copy keeps null arrays. Otherwise each array is cloned, so edits to
            // the copy do not reach the original.
            if (this.step > 0)
            {
                me.delay = (UInt32[])this.delay.Clone();
                me.col = (byte[])this.col.Clone();
                me.row = (byte[])this.row.Clone();
                me.status = (byte[])this.status.Clone();
            }
            return me;
        }
    }

    [Serializable]
    public class MixEnter
    {
        public uint uid;            // 唯一标识符
        public UInt32 allStep;        // 宏命令总数
        public byte entireMode;     // 整体RGB模式
        public byte entireCustomRGB;// 自定义整体RGB颜色
        public byte entireR;
        public byte entireG;
        public byte entireB;
        public ME_Key[,] key;   // 键对象

        public MixEnter()
        {
            uid = 0x00070002;
            // Gives each of the 18 by 6 cells its own ME_Key, so no cell is null after
            // construction.
            key = new ME_Key[18, 6];
            for (int i = 0; i < 18; i++)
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
        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string p)
        {
            if (null != this.PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }

        private ME_Custom mec;     // 宏对象
        private int curstep;    // 当前是宏动作的第几个动作，从0开始

        private int step;
        private string interval;

        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.mec = pk;
            this.curstep = curstep;
            // Step is the 1-based number shown to the user, while curstep stays 0-based for array
            // access.
            this.Step = curstep + 1;
            // In summed mode, delay holds running totals, so the interval is the gap to the
            // previous step. For example, totals 100 and 250 give step 1 an interval of 150, and
            // step 0 shows its own total. The subtraction is unsigned, so a smaller later total
            // wraps around.
            if (true == isSumDelay)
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
                // The stored row must be below 6 and the column below 18 to fall inside keyStr.
                return ME_list.keyStr[this.mec.row[curstep], this.mec.col[curstep]];
            }
        }

        public string Status
        {
            get
            {
                // Status 1 means pressed; any other value is shown as released.
                if (1 == mec.status[this.curstep])
                {
                    return "按下";
                }
                else
                {
                    return "弹起";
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
                // Only the text is stored here; the delay array of ME_Custom is left unchanged.
                this.interval = value;
                this.OnPropertyChanged("Interval");
            }
        }
    }
}
