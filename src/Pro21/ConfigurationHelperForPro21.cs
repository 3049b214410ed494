/*
 * Serializable per-key settings for a 6 by 4 key grid, plus a bindable view of one macro step.
 * Each Key carries a mode byte, a lock flag and three action slots: ModKey for a single key or
 * mouse action, ProgKey for a step sequence kept in parallel arrays, and MediaKey. FullKeyProg
 * builds the grid. ProgStep wraps one index of a ProgKey and turns its bytes into display strings
 * through the KeyList tables and StringTable. The Clone methods give copies that can be edited
 * without changing the source.
 */
using System;
using RenraDex.Keyboard.Pro21;

namespace RenraDex.Keyboard.Pro21
{
    [Serializable]
    public class ModKey
    {
        //类型0:无  1:键盘 2:鼠标
        public byte type;
        public byte keyCol;
        public byte keyRow;
        //mouseButton 1:左键 2：右键 4：中键   向上8 向下16 向左32 向右64
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        //0:Once 1:ByPress
        public byte mode;
        public ushort interval;
        /// <summary>
        /// Every field is a value type, so this field-by-field copy shares no state with the
        /// source.
        /// </summary>
        public ModKey Clone()
        {
            return new ModKey
            {
                type = this.type,
                keyCol = this.keyCol,
                keyRow = this.keyRow,
                mouseButton = this.mouseButton,
                mouseX = this.mouseX,
                mouseY = this.mouseY,
                mouseWheel = this.mouseWheel,
                mode = this.mode,
                interval = this.interval
            };
        }
    }
    [Serializable]
    public class ProgKey
    {
        /// <summary>
        /// Upper bound on the step count; nothing in this class enforces it.
        /// </summary>
        public const int MAX_PROG_STEP = 500;
        public UInt16 step;
        public byte isRoll;
        public UInt16 rollDelay;
        /// <summary>
        /// interval through status are parallel arrays: entry i of each describes step i, so all
        /// six must keep the same length.
        /// </summary>
        public UInt32[] interval;
        public byte[] type;//0:键盘 1:鼠标
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;//0:Down 1:Up

        /// <summary>
        /// The counters are only stored and copied by Clone; nothing here computes them from
        /// status.
        /// </summary>
        public int upCnt;
        public int downCnt;
        
        /// <summary>
        /// Sizes all six arrays to step entries, but the step field itself stays 0 until a caller
        /// assigns it.
        /// </summary>
        public ProgKey(UInt16 step)
        {
            this.interval = new UInt32[step];
            this.type = new Byte[step];
            this.keyCol = new Byte[step];
            this.keyRow = new Byte[step];
            this.mouseButton = new Byte[step];
            this.status = new Byte[step];
        }
        /// <summary>
        /// Leaves every array null; Clone uses this and then fills the arrays only when step is
        /// above 0.
        /// </summary>
        public ProgKey()
        { }
        public ProgKey Clone()
        {
            ProgKey key = new ProgKey();
            key.step = this.step;
            key.isRoll = this.isRoll;
            key.rollDelay = this.rollDelay;
            key.downCnt = this.downCnt;
            key.upCnt = this.upCnt;
            // With step 0 the copy keeps null arrays, even if the source has allocated ones.
            if (this.step > 0)
            {
                // Array.Clone copies elements, and these are value types, so the copy's arrays are
                // independent of the source's.
                key.interval = (uint[])this.interval.Clone();
                key.type = (byte[])this.type.Clone();
                key.keyCol = (byte[])this.keyCol.Clone();
                key.keyRow = (byte[])this.keyRow.Clone();
                key.mouseButton = (byte[])this.mouseButton.Clone();
                key.status = (byte[])this.status.Clone();
            }
            return key;
        }
    }
    [Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        public MediaKey Clone()
        {
            return new MediaKey
            {
                index = this.index,
                data = this.data,
                is_up_clear = this.is_up_clear
            };
        }
    }
    [Serializable]
    public class Key
    {
        public byte mode;//0:正常 1:单击模式 2:连点同步模式 3:连点异步模式
        public byte locked;//是否为锁定键
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }
    [Serializable]
    public class FullKeyProg
    {
        public UInt32 allStep;//the step count can sotre
        public Key[,] key;
        public FullKeyProg()
        {
            // Every cell gets a fresh Key, but its mod, prog and media slots stay null until
            // assigned.
            this.key = new Key[6, 4];
            for (int i = 0; i < 6; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    this.key[i, j] = new Key();
                }
            }
        }
    }
    public class ProgStep : System.ComponentModel.INotifyPropertyChanged
    {
        internal void OnPropertyChanged(string member)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(member));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The ProgKey is held by reference, so setting Interval writes straight into the caller's
        /// object.
        /// </summary>
        ProgKey pk;
        int curStep;
        int step_;

        public ProgStep(ProgKey pk, int curstep)
        {
            this.pk = pk;
            this.curStep = curstep;
            // Step is shown 1-based: index 0 displays as 1.
            this.Step = curStep + 1;
        }
        public int Step
        {
            get
            {
                return step_;
            }
            set
            {
                step_ = value;
            }
        }
        public string Name
        {
            get
            {
                // Type 0 reads keyStr[row, col] and type 1 reads mouseStr[mouseButton]. For
                // example, type 1 with mouseButton 1 gives mouseStr[1]. Any other type throws with
                // a localized message.
                if (pk.type[curStep] == 0)
                    return KeyList.keyStr[pk.keyRow[curStep], pk.keyCol[curStep]];
                else if (pk.type[curStep] == 1)
                    return KeyList.mouseStr[pk.mouseButton[curStep]];
                throw new Exception(StringTable.Get(20134));
            }
        }
        public string Status
        {
            get
            {
                // Only status 1 picks the first string; every other value picks the second.
                if (pk.status[curStep] == 1) return StringTable.Get(20174);
                return StringTable.Get(20184);
            }
        }
        public string Interval
        {
            get
            {
                return pk.interval[curStep].ToString();
            }
            set
            {
                // Convert.ToUInt16 throws FormatException on non-numeric text and
                // OverflowException above 65535, so PropertyChanged is raised only after a
                // successful write.
                pk.interval[curStep] = Convert.ToUInt16(value);
                OnPropertyChanged(StringTable.Get(20198));
            }
        }
    }
}

namespace RenraDex.Protocol
{
    internal class ResetCommand
    {
        public const int RST = 1;
    }
}
