/*
 * Models a keyboard's programmable key setup as serializable classes: a FullKeyProg holds a 5 by
 * 15 grid of Key entries, each able to carry a ProgKey step sequence and a MediaKey. ProgKey
 * stores its steps in parallel arrays that share one step index. ProgStep exposes one such step as
 * strings for data binding and writes edited delays back into that ProgKey.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DataSave = RenraDex.Properties.Settings;
using System.ComponentModel;
using System.Windows.Input;

namespace RenraDex.Keyboard.GAS68
{
    [Serializable]
    public class ProgKey
    {
        //最大步数限制
        public const int MAX_PROG_STEP = 600;//最大步数
        public ushort step; //步数
        public byte isRoll;    //连发
        public ushort rollDelay;//连发值
        public uint[] interval;//延时值
        public byte[] type; //类型
        //key 
        public byte[] keyCol;//列
        public byte[] keyRow;//行
        //mouse
        public byte[] mouseButton;//鼠标
        //key state
        public byte[] status;//状态
        //计数
        public int upCnt;   //up次数
        public int downCnt; //down次数

        /// <summary>
        /// Sizes every per-step array to the argument, so all arrays share one length and valid
        /// indices run from 0 to step - 1.
        /// </summary>
        public ProgKey(ushort step)
        {
            interval = new uint[step];
            type = new byte[step];
            //key
            keyCol = new byte[step];
            keyRow = new byte[step];
            //mouse
            mouseButton = new byte[step];
            //key state
            status = new byte[step];
        }
        /// <summary>
        /// Leaves every array null; Clone starts from this and fills the arrays in.
        /// </summary>
        public ProgKey() { }

        /// <summary>
        /// When step is above zero, the copy gets its own array copies, so edits to one object do
        /// not reach the other; with step 0 the copy's arrays stay null.
        /// </summary>
        public ProgKey Clone()
        {
            ProgKey dk = new ProgKey();
            dk.step = this.step;
            dk.isRoll = this.isRoll;
            dk.rollDelay = this.rollDelay;
            if (step > 0)
            {
                dk.interval = (uint[])this.interval.Clone();
                dk.type = (byte[])this.type.Clone();
                dk.keyCol = (byte[])this.keyCol.Clone();
                dk.keyRow = (byte[])this.keyRow.Clone();
                dk.mouseButton = (byte[])this.mouseButton.Clone();
                dk.status = (byte[])this.status.Clone();
            }
            return dk;
        }
    }

    [Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;
        public byte is_up_clear; //UP值

        public MediaKey Clone()
        {
            MediaKey mk = new MediaKey();
            mk.index = this.index;
            mk.data = this.data;
            mk.is_up_clear = this.is_up_clear;
            return mk;
        }
    }

    //单个按键
    [Serializable]
    public class Key
    {
        public byte mode;
        public byte locked;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }

    [Serializable]
    public class FullKeyProg
    {
        public uint allStep;
        public Key[,] key;

        public FullKeyProg()
        {
            // Each cell gets its own Key, so callers can set its fields without first creating it,
            // though its mod, prog and media start null.
            key = new Key[5, 15];
            for (int row = 0; row < 5; row++)
            {
                for (int col = 0; col < 15; col++)
                {
                    key[row, col] = new Key();
                }
            }
        }
    }

    /// <summary>
    /// Holds a reference to the ProgKey, not a copy, so setting Interval changes the shared step
    /// data.
    /// </summary>
    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ProgKey thePk;
        private int stepCount;
        private int no;
        public int Step
        {
            get { return no; }
            set { no = value; }
        }

        internal void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public ProgStep(ProgKey pk, int curstep)
        {
            this.thePk = pk;
            this.stepCount = curstep;
            // Shows the index one-based: curstep 0 displays as step 1.
            Step = this.stepCount + 1;
        }

        public string Name
        {
            get
            {
                // Type 0 names a key by its row and column in KeyList.keyStr, and type 1 names a
                // mouse button in KeyList.mouseStr; any other type throws.
                if (thePk.type[stepCount] == 0)
                {
                    return KeyList.keyStr[thePk.keyRow[stepCount], thePk.keyCol[stepCount]];
                }
                else if (thePk.type[stepCount] == 1)
                {
                    return KeyList.mouseStr[thePk.mouseButton[stepCount]];
                }
                throw new Exception();
            }
        }

        public string Status
        {
            get
            {
                // Only status 1 reads as Down; 0 and every other value read as Up.
                if (thePk.status[stepCount] == 1)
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
                return thePk.interval[stepCount].ToString();
            }
            set
            {
                // Text that is not a number or is above 65535 throws here, before anything is
                // stored; "250" stores 250 and then notifies listeners.
                thePk.interval[stepCount] = Convert.ToUInt16(value);
                OnPropertyChanged("Interval");
            }
        }

    }
}
