/*
 * Holds the per-key configuration: a Key bundles a single-action ModKey, a multi-step ProgKey and
 * a MediaKey, and FullKeyProg lays Keys out in a row-by-column grid. The Clone methods return
 * copies whose fields and step arrays can be edited without changing the source. TrigText wraps a
 * string and raises PropertyChanged on each assignment to Text.
 */
using System;

namespace RenraDex.Keyboard.SK75
{
    [Serializable]
    public class ModKey
    {
        public byte type;
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;
        /// <summary>
        /// Memberwise copy; every field is a value type, so the clone shares nothing with the
        /// source.
        /// </summary>
        public ModKey Clone()
        {
            return new ModKey() { type = this.type, keyCol = this.keyCol, keyRow = this.keyRow, mouseButton = this.mouseButton, mouseX = this.mouseX, mouseY = this.mouseY, mouseWheel = this.mouseWheel, mode = this.mode, interval = this.interval };
        }
    }

    [Serializable]
    public class ProgKey
    {
        public const int MAX_PROG_STEP = 600;
        public UInt16 step;
        public byte isRoll;
        public byte isComboMode;
        public UInt16 rollDelay;
        public UInt32[] interval;
        public byte[] type;
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;
        public int upCnt, downCnt;

        /// <summary>
        /// Allocates each per-step array with step entries, so index i across all six arrays
        /// describes one step; the step field itself is not assigned here and stays 0.
        /// </summary>
        public ProgKey(UInt16 step)
        {
            this.interval = new UInt32[step];
            this.type = new byte[step];
            this.keyCol = new byte[step];
            this.keyRow = new byte[step];
            this.mouseButton = new byte[step];
            this.status = new byte[step];
        }
        public ProgKey()
        {

        }
        public ProgKey Clone()
        {
            // Starts from the parameterless constructor, so the copy's arrays stay null unless
            // step is above 0, and upCnt and downCnt are not copied and start at 0.
            ProgKey ret = new ProgKey();
            ret.step = this.step;
            ret.isRoll = this.isRoll;
            ret.isComboMode = this.isComboMode;
            ret.rollDelay = this.rollDelay;
            if (this.step > 0)
            {
                // Array.Clone gives new arrays of value-type elements, so editing a step in the
                // copy leaves the source unchanged.
                ret.interval = (uint[])this.interval.Clone();
                ret.type = (byte[])this.type.Clone();
                ret.keyCol = (byte[])this.keyCol.Clone();
                ret.keyRow = (byte[])this.keyRow.Clone();
                ret.mouseButton = (byte[])this.mouseButton.Clone();
                ret.status = (byte[])this.status.Clone();
            }

            return ret;
        }
    }

    [Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;
        public MediaKey Clone()
        {
            return new MediaKey() { index = this.index, data = this.data };
        }

        public MediaKey(byte index, byte data)
        {
            this.index = index;
            this.data = data;
        }
        public MediaKey()
        {
            index = 1;
            data = 0;
        }
    }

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
        public UInt32 uid;
        public UInt32 allStep;
        public Key[,] key;

        /// <summary>
        /// The default grid is 6 rows by 15 columns, addressed key[row, col]; each cell gets its
        /// own Key, whose mod, prog and media start as null.
        /// </summary>
        public FullKeyProg()
        {
            key = new Key[6, 15];
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 15; j++)
                    key[i, j] = new Key();
        }
        public FullKeyProg(byte row_cnt, byte col_cnt)
        {
            // A zero count gives an empty array and creates no Key objects.
            key = new Key[row_cnt, col_cnt];
            for (int i = 0; i < row_cnt; i++)
                for (int j = 0; j < col_cnt; j++)
                    key[i, j] = new Key();
        }

    }
    public class TrigText
    {
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public TrigText(string s)
        {
            m_Text = s;
        }
        private string m_Text;
        public string Text
        {
            get { return m_Text; }
            // Raises PropertyChanged with the name "Text" on every assignment, even when the new
            // value equals the old one.
            set
            {
                m_Text = value;
                OnPropertyChanged("Text");
            }
        }
    }
}
