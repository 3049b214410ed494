/*
 * Holds the serializable per-key settings for a keyboard. FullKeyProg is a grid of Key cells, and
 * each Key carries mode and lock bytes plus ModKey, ProgKey and MediaKey settings, which start
 * null. Each settings class has a Clone that builds a new object, so edits to the copy leave the
 * source alone. TrigText wraps a string and raises PropertyChanged whenever Text is set. The enums
 * give the numbers stored in MediaKey.index and MediaKey.data.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.M64F
{
    [Serializable()]
    public class ModKey
    {
        public byte type = 0;
        public byte keyCol = 0;
        public byte keyRow = 0;
        public byte mouseButton = 0;
        public ushort mouseX = 0;
        public ushort mouseY = 0;
        public byte mouseWheel = 0;
        public byte mode = 0;
        public ushort interval = 0;

        /// <summary>
        /// All nine fields are value types, so this memberwise copy shares nothing with the source.
        /// </summary>
        public ModKey Clone()
        {

            return new ModKey()
            {
                type = this.type,
                keyCol = this.keyCol,
                keyRow = this.keyRow,
                mouseButton = this.mouseButton,
                mouseX = this.mouseX,
                mouseY = this.mouseY,
                mouseWheel = this.mouseWheel,
                mode = this.mode,
                interval = this.interval,
            };
        }
    }


    [Serializable()]
    public class ProgKey
    {
        public const int MAX_PROG_STEP = 600;

        public UInt16 step = 0;
        public byte isRoll = 0;
        public byte isComboMode = 0;
        public UInt16 rollDelay = 0;
        /// <summary>
        /// Parallel per-step arrays: entry i of interval, type, keyCol, keyRow, mouseButton and
        /// status together describe step i; they stay null unless the sized constructor or Clone
        /// assigns them.
        /// </summary>
        public UInt32[] interval;
        public byte[] type;
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;
        public int upCnt = 0;
        public int downCnt = 0;

        /// <summary>
        /// Allocates each of the six per-step arrays with the given length, every entry zero.
        /// </summary>
        public ProgKey(UInt16 step)
        {
            interval = new UInt32[step];
            type = new byte[step];
            keyCol = new byte[step];
            keyRow = new byte[step];
            mouseButton = new byte[step];
            status = new byte[step];
        }

        public ProgKey()
        {
        }

        /// <summary>
        /// Copies the four scalar settings, then clones the arrays only when step is above 0. Their
        /// elements are value types, so the new arrays are independent of the source's. With step 0
        /// the copy's arrays stay null, and upCnt and downCnt are not copied, so they start at 0.
        /// </summary>
        public ProgKey Clone()
        {
            ProgKey prog = new ProgKey();
            prog.step = this.step;
            prog.isRoll = this.isRoll;
            prog.isComboMode = this.isComboMode;
            prog.rollDelay = this.rollDelay;

            if (this.step > 0)
            {
                prog.interval = (UInt32[])this.interval.Clone();
                prog.type = (byte[])this.type.Clone();
                prog.keyCol = (byte[])this.keyCol.Clone();
                prog.keyRow = (byte[])this.keyRow.Clone();
                prog.mouseButton = (byte[])this.mouseButton.Clone();
                prog.status = (byte[])this.status.Clone();
            }

            return prog;
        }
    }

    [Serializable()]
    public class MediaKey
    {
        public byte index = 1;
        public byte data = 0;

        public MediaKey Clone()
        {
            return new MediaKey()
            {
                index = this.index,
                data = this.data,
            };
        }

        /// <summary>
        /// Stores the pair as given, with no check against MV_t or the control enums.
        /// </summary>
        public MediaKey(byte index, byte data)
        {
            this.index = index;
            this.data = data;
        }

        public MediaKey()
        {
            this.index = 0x01;
            this.data = 0x00;
        }
    }


    [Serializable()]
    public class Key
    {
        public byte mode = 0;
        public byte locked = 0;
        /// <summary>
        /// Null until assigned, since FullKeyProg's constructors create each Key but none of these
        /// three.
        /// </summary>
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }

    [Serializable()]
    public class FullKeyProg
    {
        // The key memories' cache files under the device's folder (NavigationViewModel.mem_path).
        public const string M1_Path = @"\KeyM1.bin";
        public const string M2_Path = @"\KeyM2.bin";
        public UInt32 uid;
        public UInt32 allStep;
        public Key[,] key;

        public FullKeyProg()
        {
            // Gives every cell its own Key, so no grid entry is null; 5 by 14 matches the physical
            // indexes KeyList.AppToPhyIndex yields.
            key = new Key[5, 14];

            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    key[i, j] = new Key();
                }
            }
        }

        /// <summary>
        /// A count of 0 in either dimension gives an empty grid and skips the loops.
        /// </summary>
        public FullKeyProg(byte row_cnt, byte col_cnt)
        {
            key = new Key[row_cnt, col_cnt];

            for (int i = 0; i < row_cnt; i++)
            {
                for (int j = 0; j < col_cnt; j++)
                {
                    key[i, j] = new Key();
                }
            }
        }

    }

    public class TrigText : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no handler attached the event field is null and nothing is raised.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _string;
        public string Text
        {
            get
            {
                return _string;
            }
            // Raises the event on every assignment, even when the value is unchanged.
            set
            {
                _string = value;
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Sets the backing field directly, so construction raises no event.
        /// </summary>
        public TrigText(string s)
        {
            _string = s;
        }

    }

    /// <summary>
    /// MediaKey.index: which HID report a media key goes out on. SYSTEM_CONTROL is 1, the index a
    /// new MediaKey starts with; data 0 is no function.
    /// </summary>
    public enum MV_t
    {
        SYSTEM_CONTROL = 0x01,
        CONSUMER_CONTROL = 0x02,
    }

    /// <summary>MediaKey.data under SYSTEM_CONTROL, in the media page's button order.</summary>
    public enum SYSTEM_CTR_t
    {
        /// <summary>
        /// Later members count up from here: VOLUME_DOWN is 2 and WAKE is 9.
        /// </summary>
        VOLUME_UP = 0x01,
        VOLUME_DOWN,
        VOLUME_MUTE,
        BRIGHT_UP,
        BRIGHT_DOWN,
        CONNECT,
        SLEEP,
        POWER,
        WAKE,
    }

    /// <summary>MediaKey.data under CONSUMER_CONTROL, in the media page's button order.</summary>
    public enum CSM_CTR_t
    {
        /// <summary>
        /// PLAY_PAUSE follows as 2 and STOP as 3.
        /// </summary>
        SHUT = 0x01,
        PLAY_PAUSE,
        STOP,
    }
}
