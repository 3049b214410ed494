/*
 * Models a keyboard's per-key modes, lighting and recorded macros, and exposes macro steps for
 * display. ME_list.keyStr is a 5×14 label grid read as [row, col]. MixEnter holds whole-board
 * settings plus a 14×5 grid of ME_Key entries. Each ME_Key can own an ME_Custom macro, which
 * stores its steps as four parallel arrays sharing one index. ME_CustomStep wraps one index of an
 * ME_Custom so a bound list can show that step's key label, direction and delay.
 */
using System;

namespace RenraDex.Keyboard.GD64SE
{
    public class ME_list
    {
        public ME_list()
        {

        }
        /// <summary>
        /// Five rows of fourteen labels, indexed first by row and then by column;
        /// ME_CustomStep.Name reads it with a macro step's row and col bytes, so those values must
        /// stay below 5 and 14.
        /// </summary>
        public static readonly string[,] keyStr =
        {
              { "`", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "=", "Backspace"},
              { "Tab", "/", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "]"},
              { "CapsLock", "A", "S", "D", "F", "G", "H", "J", "K", "L", ";", "'", "", "Enter"},
              { "Shift", "Z", "X", "C", "V", "B", "N", "M", ",", ".", "/", "Shift", "", "FN"},
              { "L_Ctrl", "Super", "L_Alt", "", "", "Space", "", "", "", "Space", "R_Alt", "Menu", "R_Ctrl","Side"},
        };
    }

    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;

        public ME_Normal() { }

    }
    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;

        /// <summary>
        /// 是否启用联合键
        /// </summary>
        public byte isMulti;
        /// <summary>
        /// 是否启用连击
        /// </summary>
        public byte isRoll;
        /// <summary>
        /// 总步数
        /// </summary>
        public ushort step;
        /// <summary>
        /// 自动按住按键的延时 单位：us
        /// </summary>
        public uint rollDelay;
        /// <summary>
        /// 共 800 个延时
        /// </summary>
        public uint[] delay;
        /// <summary>
        /// 共 800 个列坐标
        /// </summary>
        public byte[] col;
        /// <summary>
        /// 共 800 个行坐标
        /// </summary>
        public byte[] row;
        /// <summary>
        /// 共 800 个动作，0 代表 up，1 代表down
        /// </summary>
        public byte[] status;

        /// <summary>
        /// 根据指定的步数实例化自定义宏
        /// </summary>
        /// <param name="step"></param>
        public ME_Custom(ushort step)
        {
            // The four arrays are allocated with the same length so one index always describes one
            // step; the step field itself is not assigned by this constructor.
            delay = new uint[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }

        public ME_Custom() { }


        //使用编辑器加载自定义宏时需要用到
        public int downCnt = 0;

        //使用编辑器加载自定义宏时需要用到
        public int upCnt = 0;



        /// <summary>
        /// Builds a separate copy whose arrays are cloned, so later edits to the copy leave this
        /// macro unchanged; downCnt and upCnt are not copied and start at 0.
        /// </summary>
        public ME_Custom Clone()
        {
            var macro = new ME_Custom();

            macro.isMulti = this.isMulti;
            macro.isRoll = this.isRoll;
            macro.rollDelay = this.rollDelay;
            macro.step = this.step;
            // When step is 0 the copy's arrays stay null rather than being cloned.
            if(step > 0)
            {
                macro.delay = (uint[])this.delay.Clone();
                macro.col = (byte[])this.col.Clone();
                macro.row = (byte[])this.row.Clone();
                macro.status = (byte[])this.status.Clone();
            }
            
            return macro;
        }

    }

    [Serializable]
    public class ME_Key
    {
        /// <summary>
        /// 是否被锁定
        /// </summary>
        public byte locked;

        /// <summary>
        /// 按键模式，ME_Normal_Key（单键映射) ......
        /// </summary>
        public byte mode;

        /// <summary>
        /// 当模式为ME_Normal_Key 时有效
        /// </summary>
        private byte dir;

        /// <summary>
        /// 当模式为ME_Normal_Key 时有效
        /// </summary>
        private byte keyIndex;

        /// <summary>
        /// 是否启用了 按键灯光自定义（0，255）
        /// </summary>
        public byte isCustomRGB;
        /// <summary>
        /// 按键的红绿蓝三个灯光
        /// </summary>
        public byte r, g, b;

        /// <summary>
        /// 仅在模式为 ME_Alone_Macro 时才有效
        /// </summary>
        public ME_Custom custom;

        public ME_Key() { }
        


    }

    [Serializable]
    public class MixEnter
    {
        public uint allStep;
        /// <summary>
        /// 整体按键模式
        /// </summary>
        public byte entireMode;
        /// <summary>
        /// 整体灯光是否自定义
        /// </summary>
        public byte entireCustomRGB;
        public byte entireR, entireG, entireB;

        /// <summary>
        /// Sized 14 by 5, so the first index runs 0–13 and the second 0–4, the transpose of the
        /// keyStr layout.
        /// </summary>
        public ME_Key[,] key;
        public MixEnter()
        {
            // Every slot is filled with an empty ME_Key here, so no entry of the grid is null
            // after construction.
            key = new ME_Key[14, 5];
            for (int i = 0; i < 14; ++i)
            {
                for (int j = 0; j < 5; ++j)
                {
                    key[i, j] = new ME_Key();
                }
            }
        }
    }


    /// <summary>
    /// 自定义宏的其中一个步骤
    /// </summary>
    public class ME_CustomStep : System.ComponentModel.INotifyPropertyChanged
    {
        private ME_Custom custom;
        /// <summary>
        /// Zero-based index into the wrapped macro's arrays, while Step shows the same position
        /// counted from 1.
        /// </summary>
        private int curStep;
        private int step;
        private string interval;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public ME_CustomStep(ME_Custom custom, int curStep, bool isSumDelay)
        {
            this.custom = custom;
            this.curStep = curStep;
            this.Step = this.curStep + 1;
            // With isSumDelay the stored delays are running totals, so the shown interval is the
            // gap from the previous step; otherwise each stored delay is already a per-step value.
            if (isSumDelay)
            {
                if (curStep > 0)
                {
                    // Example: stored totals 100 and 250 give step 1 an interval of 150. The
                    // subtraction is unsigned, so this relies on the totals never decreasing.
                    this.Interval = (custom.delay[curStep] - custom.delay[curStep - 1]).ToString();
                }
                else
                {
                    this.Interval = custom.delay[curStep].ToString();
                }
            }
            else
            {
                this.Interval = custom.delay[curStep].ToString();
            }
        }

        /// <summary>
        /// 动作的第几步
        /// </summary>
        public int Step
        {
            set { step = value; }
            get { return step; }
        }

        /// <summary>
        /// 动作的键
        /// </summary>
        public string Name
        {
            get
            {
                // Resolves the step's stored row and column to a label through the shared keyStr
                // grid.
                return ME_list.keyStr[custom.row[curStep], custom.col[curStep]];
            }
        }

        /// <summary>
        /// 动作
        /// </summary>
        public string Status
        {
            get
            {
                // Only the value 1 is shown as "Down"; 0 and every other value are shown as "Up".
                if (custom.status[curStep] == 1)
                {
                    return "Down";
                }
                else
                {
                    return "Up";
                }

            }
        }


        /// <summary>
        /// 延时
        /// </summary>
        public string Interval
        {
            set
            {
                interval = value;
                // Raises the change event on every assignment, so bound views refresh even when
                // the text is set to the same value.
                NotifyPropertyChanged("Interval");
            }
            get { return interval; }
        }
    }
}
