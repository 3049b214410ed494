/*
 * Describes one programmable key binding and the 32-slot table that holds them. A ComboKey keeps
 * its trigger as six 32-bit row masks in trig_key, and its action as a KEY_MODE plus one of three
 * payloads: mod, prog or media. TrigText and CMDText turn these into short display strings through
 * the name tables in KeyList. Only the Index and IsActived setters raise PropertyChanged; writing
 * the public fields directly changes the data silently. Clone gives an independent copy, and
 * ComboKeyProg fills each of its slots with a fresh ComboKey when it is built.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace RenraDex.Keyboard.M96F
{
    [Serializable]
    public class ComboKey
    {
        public int index;//键编号
        /// <summary>
        /// Stored as a byte. IsActived reads any nonzero value as enabled and writes back only 1 or
        /// 0.
        /// </summary>
        public byte is_actived;//软件版启用
        public byte isComboMode;
        /// <summary>
        /// Holds one mask per physical row, six rows in all. A key counts as pressed when its
        /// column's mask from KeyList.ScanValueList is fully set in that row's value.
        /// </summary>
        public uint[] trig_key;//键盘扫描码
        /// <summary>
        /// Selects which of mod, prog or media CMDText reads. Any value other than MOD, MEDIA or
        /// PROG yields the fixed default text.
        /// </summary>
        public KEY_MODE mode;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        #region -- INotify --

        /// <summary>
        /// Raised only by the Index and IsActived setters. Assigning index, is_actived or any other
        /// field directly notifies no one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion -- INotify --


        /// <summary>
        /// 键编号。
        /// </summary>
        public int Index
        {
            get { return index; }
            set 
            {   
                index = value;
                OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Builds a '+'-joined list of the trigger key names. It scans 6 rows by 18 columns in row
        /// order and converts each physical position through KeyList.PhyToAppIndex before looking
        /// up keyStr. A null trig_key gives an empty string.
        /// </summary>
        public string TrigText
        {
            get
            {
                string str = "";
                byte r, c;
                r = c = 0;
                if (trig_key != null)
                {
                    for (int row = 0; row < 6; row++)
                    {
                        for (int col = 0; col < 18; col++)
                        {
                            // The test needs every bit of the column's mask to be set; a partial
                            // overlap does not count.
                            if ((trig_key[row] & KeyList.ScanValueList[col]) == KeyList.ScanValueList[col])
                            {
                                if (str != "")
                                {
                                    str += "+";
                                }
                                // Copied into r and c because PhyToAppIndex rewrites them by
                                // reference, and row and col must stay unchanged for the loops.
                                r = (byte)row;
                                c = (byte)col;
                                KeyList.PhyToAppIndex(ref r, ref c);
                                str += KeyList.keyStr[r, c];
                            }
                        }
                    }
                }
                // Caps the display at 12 characters plus an ellipsis. For example,
                // "Ctrl+Alt+Delete" (15 characters) becomes "Ctrl+Alt+Del...".
                if (str.Length > 12)
                {
                    str = str.Substring(0, 12) + "...";
                }
                
                return str;
            }
        }


        public string CMDText
        {
            get
            {
                switch (mode)
                {
                    case KEY_MODE.MOD:
                        {
                            // type 0 is a keyboard key, named from keyStr at its row and column.
                            // type 1 is a mouse action. Any other type gives an empty string.
                            if (mod.type == 0)
                            {
                                return KeyList.keyStr[mod.keyRow, mod.keyCol];
                            }
                            else if (mod.type == 1)
                            {
                                // Checked in priority order: button, then wheel, then horizontal
                                // movement, then vertical. Only the first nonzero one is reported.
                                if (mod.mouseButton != 0)
                                {
                                    return KeyList.mouseStr[mod.mouseButton];
                                }
                                else if (mod.mouseWheel != 0)
                                {
                                    return KeyList.mouseStr[mod.mouseWheel];
                                }

                                // The casts read the movement as a signed 16-bit value, so only
                                // its sign picks the entry: positive X gives entry 10, negative
                                // gives entry 9.
                                if ((short)mod.mouseX != 0)
                                {
                                    if ((short)mod.mouseX > 0)
                                    {
                                        return KeyList.mouseStr[10];
                                    }
                                    else
                                    {
                                        return KeyList.mouseStr[9];
                                    }
                                }
                                else if (mod.mouseY != 0)
                                {
                                    // Y follows the same pattern, with entry 8 for positive and 7
                                    // for negative. If X and Y are both zero, the result is an
                                    // empty string.
                                    if ((short)mod.mouseY > 0)
                                    {
                                        return KeyList.mouseStr[8];
                                    }
                                    else
                                    {
                                        return KeyList.mouseStr[7];
                                    }
                                }
                                else {
                                    return "";
                                }
                                
                            }
                            else
                            {
                                return "";
                            }
                        }
                    case KEY_MODE.MEDIA:
                        {
                            // The base-2 logarithm of media.data, truncated to int, gives the
                            // column. For example, data 1 gives column 0 and data 2 gives column
                            // 1. index is 1-based and picks row index - 1.
                            int v = (int)Math.Log(media.data, 2);
                            return KeyList.mediaStr[media.index - 1, v];
                        }
                    case KEY_MODE.PROG:
                        {
                            // Lists only the steps whose status is 1, among the first prog.step
                            // entries. It applies the same 12-character cap as TrigText. A null
                            // prog gives an empty string.
                            string str = "";
                            if (prog != null)
                            {
                                for (int i = 0; i < prog.step; i++)
                                {
                                    if (prog.status[i] == 1)
                                    {
                                        if (str != "")
                                        {
                                            str += "+";
                                        }
                                        // type 0 names a key from keyStr; every other type is
                                        // treated as a mouse button index.
                                        if (prog.type[i] == 0)
                                        {
                                            str += KeyList.keyStr[prog.keyRow[i], prog.keyCol[i]];
                                        }
                                        else//mouse
                                        {
                                            str += KeyList.mouseStr[prog.mouseButton[i]];
                                        }
                                    }
                                }
                            }
                            if (str.Length > 12)
                            {
                                str = str.Substring(0, 12) + "...";
                            }

                            return str;
                        }
                    default:
                        {
                            return "无操作";
                        }
                }
            }
        }

        public bool IsActived
        {
            get
            {
                if (is_actived != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    is_actived = 1;
                }
                else
                {
                    is_actived = 0;
                }
                OnPropertyChanged("IsActived");
            }
        }

        /// <summary>
        /// Returns true as soon as any of the six row masks is nonzero. Unlike TrigText it reads
        /// trig_key without a null check, so it needs an allocated array of at least six entries.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                for (int row = 0; row < 6; row++ )
                {
                    if (trig_key[row] != 0)//有按键
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// Allocates six empty row masks. mode keeps its default value, and mod, prog and media
        /// stay null.
        /// </summary>
        public ComboKey()
        {
            trig_key = new uint[6];
        }

        /// <summary>
        /// Keeps the caller's trig array itself, not a copy, so later changes to that array show
        /// through here. Setting IsActived through the property marks the key enabled and raises
        /// PropertyChanged, which has no subscribers yet at this point.
        /// </summary>
        public ComboKey(uint[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
        {
            this.index        = index;
            this.trig_key     = trig;
            this.mode         = mode;
            this.IsActived    = true;
            this.mod          = mod;
            this.prog         = prog;
            this.media        = media;
        }

        /// <summary>
        /// The copy of trig_key is independent. A null mod, prog or media stays null in the copy.
        /// </summary>
        public ComboKey Clone()
        {
            ComboKey combo     = new ComboKey();
            combo.index        = this.index;
            combo.is_actived   = this.is_actived;
            combo.isComboMode  = this.isComboMode;
            // Requires trig_key to be non-null. The element copy gives the clone its own array of
            // masks.
            combo.trig_key     = (uint[])trig_key.Clone();
            combo.mode         = this.mode;
            combo.mod          = this.mod == null ? null : this.mod.Clone();
            combo.prog         = this.prog == null ? null : this.prog.Clone();
            combo.media        = this.media == null ? null : this.media.Clone();
            return combo;
        }
    }

    /// <summary>
    /// Holds a table of 32 combo key slots. allStep and key_cnt are plain data that this class
    /// never derives from the array.
    /// </summary>
    [Serializable]
    public class ComboKeyProg
    {
        public uint uid;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;

        public ComboKey[] key;

        public ComboKeyProg()
        {
            // Every slot is created up front, so any index from 0 to 31 can be read without a null
            // check. Each slot starts with an empty six-row trigger.
            key = new ComboKey[32];
            for (int i = 0; i < 32; i++ )
            {
                key[i] = new ComboKey();
            }
        }
    }
}
