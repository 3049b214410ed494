/*
 * Describes per-key RGB settings and the steps of custom sequences for display. MixEnter holds a
 * 15 by 6 grid of ME_Key entries, each with a mode, RGB values and an optional ME_Custom sequence
 * stored as parallel delay, row, column and status arrays. ME_CustomStep presents one step of such
 * a sequence to the UI, naming the key through the ME_list.keyStr table and turning cumulative
 * delays into per-step intervals.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace RenraDex.Keyboard.M75F
{
    public class ME_list
    {
        /// <summary>
        /// Six rows of 15 names, indexed [row, col] as in ME_CustomStep.Name; empty strings mark
        /// positions with no name.
        /// </summary>
        public static readonly string[,] keyStr = {  { "Esc", "", "!", "@", "#", "$", "%", "^", "&", "*", "(", ")", "_", "+", "" },
						      { "`", "1", "2", "3", "4", "5", "6", "7", "8", "9", "Mute", "0", "-", "=", "Del" },
                                                      { "Tab", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "]", "\\", "Next Track" },
                                                      { "Caps", "A", "S", "D", "F", "G", "H", "J", "K", "L", ";", ":", "Enter", "Enter", "Play/Pause" },
                                                      { "Shift", "Z", "X", "C", "V", "B", "N", "M", ",", ".", "/", "/", "Shift", "Shift", "Prev Track" },
                                                      { "Ctrl", "Win", "Alt", "Space", "Alt", "Fn", "Ctrl", "Left", "Down", "Up", "Right", "Step Lock", "Mode", "Mode", "Mode" }
};


    }

    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r, g, b;

    }

    [Serializable()]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;        //最大的动作数

        public byte isMulti;                    //是否多次执行
        public byte isRoll;                     //是否轮询，此处的轮询指的是重复RGB动作
        public UInt16 step;                     //当前动作数
        public UInt32 rollDelay;                //轮询的时间，单位毫秒
        public UInt32[] delay;                  //延时数组
        public byte[] col;                        //col坐标数组
        public byte[] row;                        //row坐标数组
        public byte[] status;                   //通断状态数组


        public int downCnt;
        public int upCnt;

        /*!
            Constructors:
            initialize everything need by "ME_Custom".
            The parameter is total step of this struct.
            */
        public ME_Custom(UInt16 step)
        {
            // Four parallel arrays, one zeroed entry per step; index k in each describes the same
            // step.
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
            ME_Custom pk = new ME_Custom();
            pk.isMulti = this.isMulti;
            pk.isRoll = this.isRoll;
            pk.rollDelay = this.rollDelay;
            pk.step = this.step;
            // Arrays are copied only when step is above 0, so a clone with step 0 has null arrays;
            // downCnt and upCnt are not copied and start at 0.
            if (this.step > 0)
            {
                pk.delay = (UInt32[])this.delay.Clone();
                pk.col = (byte[])this.col.Clone();
                pk.row = (byte[])this.row.Clone();
                pk.status = (byte[])this.status.Clone();
            }
            return pk;
        }


    }

    [Serializable()]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        byte isFnMode;      //仅KBL75内部使用
        byte isCustomV3;    //仅KBL75内部使用

        public byte isCustomRGB;
        public byte r, g, b;
        /// <summary>
        /// Null unless assigned; MixEnter's constructor does not create it.
        /// </summary>
        public ME_Custom custom;

    }


    [Serializable()]
    public class MixEnter
    {
        public UInt32 uid;
        public UInt32 allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        public ME_Key[,] key;

        public MixEnter()
        {
            this.uid = 0x00070002;
            // The grid is indexed [15, 6], the reverse of keyStr's 6 by 15 shape, and every cell
            // is filled with a fresh ME_Key.
            this.key = new ME_Key[15, 6];
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    this.key[i, j] = new ME_Key();
                }
            }
        }

    }


    /// <summary>
    /// Display row for one ME_Custom step; Name and Status read the shared arrays on each call,
    /// while Interval is text worked out once in the constructor.
    /// </summary>
    public class ME_CustomStep : INotifyPropertyChanged
    {
        #region PropertyChanged事件

        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        ME_Custom items;        //汇总的串口协议
        int step;
        int step_demo;          //用于UI界面显示
        string interval_demo;
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.items = pk;
            this.step = curstep;
            Step = this.step + 1;
            //自动添加的项的Delay,0--100--300
            if (isSumDelay)
            {
                // With cumulative delays each interval is the gap to the previous step: delays 0,
                // 100, 300 give 0, 100, 200. The subtraction is unsigned, so a delay smaller than
                // the one before wraps, e.g. 100 after 300 gives 4294967096.
                if (curstep > 0)
                {
                    this.Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                }
                else
                {
                    this.Interval = pk.delay[curstep].ToString();
                }
            }
            else
            {
                // Without summing, the stored delay is shown as is.
                this.Interval = pk.delay[curstep].ToString();
            }
        }

        //----------------------以下属性用于UI界面绑定-------------------------


        public int Step
        {
            get { return step_demo; }
            set { step_demo = value; }
        }

        public string Name
        {
            get
            {

                // row must be below 6 and col below 15 or the lookup throws.
                return ME_list.keyStr[items.row[step], items.col[step]];
            }
        }

        public string Status
        {
            get
            {
                // 0x01 shows as down; any other value shows as up.
                if (items.status[step] == 0x01)
                    return "down";
                else
                    return "up";
            }
        }

        public string Interval
        {
            get
            {
                return interval_demo;
            }
            set
            {
                // Setting Interval only changes the displayed text and raises PropertyChanged; it
                // does not write back into the ME_Custom delays.
                interval_demo = value;
                OnPropertyChanged("Interval");
            }
        }

    }

}
