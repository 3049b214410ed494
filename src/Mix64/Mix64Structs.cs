using System;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// KEY_PROG_INDEX.KEY_STEP..KEY_ROLL_DELAY of a Prog key: the fixed fields of ProgKey.
    /// </summary>
    public struct ProgKeyStruct
    {
        public UInt16 step;
        public byte isRoll;
        public byte nullA;
        public UInt16 rollDelay;
    }

    /// <summary>
    /// The fixed fields of a custom MixEnter key (ME_Custom): parallel flag, roll flag, steps, roll delay.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
    }

    /// <summary>
    /// ME_INIT reply: a 12-byte header (ME_OFFSET.INIT_STRUCT_OFFSET), then the key cells.
    /// </summary>
    public struct MixEnterStruct
    {
        public UInt32 crc_value;
        public UInt16 allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        public byte nullA;
        public ME_KeyStruct[,] key;
    }

    /// <summary>
    /// The light-strip association of MixButtom (MB_MODE_CMD.ASSOCIATE): its mode byte.
    /// </summary>
    public struct MB_Associate
    {
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte nullC;
    }

    /// <summary>
    /// One MixEnter cell, field for field as ME_KeyStruct.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }

    /// <summary>
    /// The serializable shape of one remapped key, holding either a key cell (keyRow/keyCol) or a
    /// mouse action.
    /// </summary>
    [System.Serializable]
    public class ModKey
    {
        public byte type;
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public UInt16 mouseX, mouseY;
        public byte mouseWheel;
        public byte mode;
        public UInt16 interval;

        /// <summary>
        /// Every field is a value type, so this member-by-member copy leaves nothing shared with
        /// the source.
        /// </summary>
        public ModKey Clone()
        {
            ModKey p = new ModKey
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
            return p;
        }
    }

    [System.Serializable]
    public class ProgKey
    {
        /// <summary>
        /// The largest step count a macro is allowed to have.
        /// </summary>
        public const int MAX_PROG_STEP = 360;

        /// <summary>
        /// Has to equal the length of every per-step array. Clone and the sizing constructor both
        /// depend on that.
        /// </summary>
        public UInt16 step;
        public byte isRoll;
        public UInt16 rollDelay;
        public uint[] interval;
        public byte[] type;
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;
        public int upCnt;
        public int downCnt;

        /// <summary>
        /// All six per-step arrays get the same length, step. The step field itself is not assigned
        /// here, so it stays 0 until the caller sets it.
        /// </summary>
        public ProgKey(UInt16 step)
        {
            interval = new uint[step];
            type = new byte[step];
            keyCol = new byte[step];
            keyRow = new byte[step];
            mouseButton = new byte[step];
            status = new byte[step];
        }

        /// <summary>
        /// Leaves every array null and step at 0. Serialization and Clone need this constructor.
        /// </summary>
        public ProgKey()
        {

        }

        public ProgKey Clone()
        {
            ProgKey p = new ProgKey();
            p.step = this.step;
            p.isRoll = this.isRoll;
            p.rollDelay = this.rollDelay;
            // When step is 0 the arrays are not copied and stay null in the clone, even if the
            // source had arrays. When step is above 0, a null array in the source makes .Clone()
            // throw.
            if (this.step > 0)
            {
                // Every array is cloned separately, so editing the copy's steps never changes the
                // source.
                p.interval = (uint[])this.interval.Clone();
                p.type = (byte[])this.type.Clone();
                p.keyCol = (byte[])this.keyCol.Clone();
                p.keyRow = (byte[])this.keyRow.Clone();
                p.mouseButton = (byte[])this.mouseButton.Clone();
                p.status = (byte[])this.status.Clone();
            }
            return p;
        }
    }

    [System.Serializable]
    public class MediaKey
    {
        public byte index;
        public byte data;

        public MediaKey Clone()
        {
            MediaKey p = new MediaKey {
                index = this.index,
                data  = this.data
                };

            return p;
        }
        public MediaKey(byte index, byte data)
        {
            this.index = index;
            this.data = data;
        }

        /// <summary>
        /// A new media key defaults to index 1 with data 0.
        /// </summary>
        public MediaKey()
        {
            index = 0x01;
            data = 0x00;
        }
    }

    /// <summary>
    /// Holds one grid cell's settings. The constructor leaves mod, prog and media null, so the
    /// caller has to create whichever of them the mode uses.
    /// </summary>
    [System.Serializable]
    public class Key
    {
        public byte mode;
        public byte locked;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        public Key()
        {

        }

    }

    [System.Serializable]
    public class FullKeyProg
    {
        /// <summary>Key.locked: 0 unlocked, 1 locked.</summary>
        public enum LockState : byte
        {
            UnLocked = 0,
            Locked = 1
        }

        public UInt32 uid;
        public UInt32 allStep;
        public Key[,] key;

        /// <summary>
        /// The default grid is Mix64's 5 x 14 (UpdateAllStep and ReloadAllKey walk it).
        /// </summary>
        public FullKeyProg()
        {
            key = new Key[5, 14];

            // Every cell gets its own Key, so no entry in key is ever null after construction.
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    key[i, j] = new Key();
                }
            }
        }

        /// <summary>
        /// Grid of any size. A count of 0 gives an empty array, and every cell inside it is filled.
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

    /// <summary>
    /// A string wrapper for the settings screens. It declares PropertyChanged but does not
    /// implement INotifyPropertyChanged, so WPF binding only listens to the event through
    /// reflection on the property, not through the interface.
    /// </summary>
    public class TrigText
    {
        ///<summary>
        /// Raised when a property on this object has a new value.
        ///</summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        ///<summary>
        /// This method raises the PropertyChanged event with a provided property name.
        ///</summary>
        ///<param name="propertyName">The name of the property that has a new value.</param>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local before the null test so that a subscriber removed
            // on another thread cannot turn it null between the test and the call.
            var Changed = PropertyChanged;
            if (Changed != null)
            {
                Changed(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public TrigText(string s)
        {
            // Setting the field directly in the constructor raises no change event.
            _text = s;
        }

        string _text;

        public string Text
        {
            get { return _text; }
            set
            {
                // The event fires on every assignment, including one with the same value.
                _text = value;
                OnPropertyChanged("Text");
            }
        }
    }

}
namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// ProgKey.status of a macro step: 1 pressed, 0 released (as ProgModeViewModel records them).
    /// </summary>
    public enum KeyState : byte
    {
        UP = 0,
        DOWN = 1,
    }
}

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// Page-thread rates (PageThreadInit's passes a second): the MixButtom pages run at 30, as the others of that page do.
    /// </summary>
    public enum FPSType
    {
        MB = 30,
    }
}

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// 255 in both row and column marks MixEnter's whole-board button (ReloadKey and the key sends test for it).
    /// </summary>
    public static class Constants
    {
        public const byte MIX_ENTIRE = 255;
    }

    /// <summary>
    /// The CommandParameter of each media button of the MediaMode page, one name per key MeidaKeyCmd handles.
    /// </summary>
    public static class GlobalString
    {
        public const string M_PLAY = "M_PLAY";
        public const string M_PLAY_PAUSE = "M_PLAY_PAUSE";
        public const string M_STOP = "M_STOP";
        public const string M_NEXT = "M_NEXT";
        public const string M_PREVIOUS = "M_PREVIOUS";
        public const string M_MUTE = "M_MUTE";
        public const string M_VOLUME_UP = "M_VOLUME_UP";
        public const string M_VOLUME_DOWN = "M_VOLUME_DOWN";
        public const string M_OPEN = "M_OPEN";
        public const string M_MYCOMPUTER = "M_MYCOMPUTER";
        public const string M_WWW = "M_WWW";
        public const string M_MAIL = "M_MAIL";
    }
}
