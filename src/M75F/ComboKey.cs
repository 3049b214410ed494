/*
 * Models combination-key bindings for display and storage: each ComboKey pairs six trigger masks,
 * one per physical row, with an action chosen by mode from its ModKey, ProgKey or MediaKey. Its
 * text properties decode masks and actions into short labels through the KeyList tables, and its
 * Index and IsActived setters raise PropertyChanged through OnPropertyChanged. ComboKeyProg
 * bundles 32 ComboKey slots, each filled in advance. ProgStep views one step of a ProgKey it holds
 * by reference, so an Interval edit lands directly in that ProgKey's arrays.
 */
using System;
using System.ComponentModel;


namespace RenraDex.Keyboard.M75F
{
    [Serializable()]
    public class ComboKey
    {
        public Int32 index;
        public byte is_actived;
        public byte isComboMode;
        /// <summary>
        /// One 32-bit mask per physical row; a bit pattern in mask i marks a pressed column of that
        /// row, tested against KeyList.ScanValueList for columns 0 to 14.
        /// </summary>
        public UInt32[] trig_key;
        public KEY_MODE mode;     //0  键盘模式,1 多媒体模式，2 宏组合模式
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
        
        public ComboKey()
        {
            // Starts with six zero masks, so IsUsed is false and TrigText is empty; mod, prog and
            // media stay null.
            trig_key=new UInt32[6];
        }

        public ComboKey(UInt32[] trig, Int32 index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
        {
            this.index = index;
            // The caller's array is stored as is, not copied, so later edits to it show through
            // this key.
            trig_key = trig;
            this.mode = mode;
            // Set through the property so is_actived becomes 1 and OnPropertyChanged runs;
            // isComboMode is left at 0.
            IsActived = true;
            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }

        /// <summary>
        /// Deep copy: a null mod, prog or media stays null in the copy.
        /// </summary>
        public ComboKey Clone()
        {
            // trig_key is copied into a new array, so changing the clone's masks leaves the
            // original's untouched; value fields are copied directly.
            ComboKey ck = new ComboKey()
            {
                index = this.index,
                is_actived = this.is_actived,
                isComboMode = this.isComboMode,
                trig_key = (UInt32[])(this.trig_key.Clone()),
                mode = this.mode,
                mod = this.mod == null ? null : this.mod.Clone(),
                prog = this.prog == null ? null : this.prog.Clone(),
                media = this.media == null ? null : this.media.Clone(),
            };
            return ck;
        }

        #region PropertyChanged事件

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and the call does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
        //----------------------以下属性用于UI界面绑定-------------------------
        public Int32 Index
        {
            get { return index; }
            set
            {
                index = value;
                OnPropertyChanged("Index");
            }
        }

        public string TrigText
        {
            get
            {
                // Builds the label by scanning rows 0 to 5 and columns 0 to 14, joining each key
                // found with " + "; a null trig_key yields an empty string.
                string str = "";
                byte rowPhy, colPhy;
                byte row,col;
                if (trig_key != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        for (int j = 0; j < 15; j++)
                        {
                            // A column counts only when every bit of its scan value is set in the
                            // row mask, not just some of them.
                            if ((trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                            {
                                if (str != "") str += " + ";
                                rowPhy = (byte)i;
                                colPhy = (byte)j;
                                // The physical row and column are passed by ref and rewritten into
                                // the indices used by keyStr.
                                KeyList.PhyToAppIndex(ref rowPhy, ref colPhy);
                                row = rowPhy;
                                col = colPhy;
                                str += KeyList.keyStr[row, col];
                            }
                        }
                    }
                }
                // Labels over 12 characters are cut to 12 and end with "...": for example "Ctrl +
                // Alt + Del" (16 characters) becomes "Ctrl + Alt +...".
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
                        // Expects mod to be set in this mode; type 0 names a keyboard key, type 1
                        // a mouse action, and any other type gives an empty string.
                        if (mod.type == 0)
                        {
                            return KeyList.keyStr[mod.keyRow, mod.keyCol];
                        }
                        else if (mod.type == 1)
                        {
                            // Mouse fields are checked in the order button, wheel, horizontal,
                            // vertical, and the first nonzero one decides the label; button and
                            // wheel values are used directly as mouseStr indexes.
                            if (mod.mouseButton != 0)
                            {
                                return KeyList.mouseStr[mod.mouseButton];
                            }
                            else if (mod.mouseWheel != 0)
                            {
                                return KeyList.mouseStr[mod.mouseWheel];
                            }
                            else if (mod.mouseX != 0)
                            {
                                // The value is read as a signed 16-bit number, so a raw 0xFFFF
                                // counts as -1 and selects the left entry, while 1 selects right.
                                if ((Int16)mod.mouseX > 0)
                                {
                                    return KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                                }
                                else
                                {
                                    return KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                                }
                            }
                            else if (mod.mouseY != 0)
                            {
                                // Positive vertical movement maps to the down label and negative
                                // to up, e.g. 5 gives down.
                                if ((Int16)mod.mouseY > 0)
                                {
                                    return KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                                }
                                else
                                {
                                    return KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                                }
                            }
                            return "";
                        }
                        return "";
                        

                    case KEY_MODE.MEDIA:
                        // media.data is mapped to a column by its base-2 logarithm truncated to an
                        // int, so with several bits set the highest decides, e.g. 12 gives column
                        // 3; media.index is one-based and picks the row.
                        int pos = (int)Math.Log((double)media.data, 2);
                        return KeyList.mediaStr[media.index - 1, pos];

                    case KEY_MODE.PROG:
                        string str = "";
                        if (prog != null)
                        {
                            // Only steps with status 1, shown by ProgStep as down, are named, so
                            // every other step is left out; type 0 steps are keys and any other
                            // type is a mouse button.
                            for (int i = 0; i < prog.step; i++)
                            {
                                if (prog.status[i] == 1)
                                {
                                    if (str != "") str += " + ";
                                    if (prog.type[i] == 0)
                                    {
                                        str += KeyList.keyStr[prog.keyRow[i], prog.keyCol[i]];
                                    }
                                    else
                                    {
                                        str += KeyList.mouseStr[prog.mouseButton[i]];
                                    }
                                }
                            }
                        }
                        // Cut to 12 characters plus "..." the same way as TrigText.
                        if (str.Length > 12)
                        {
                            str = str.Substring(0, 12) + "...";
                        }
                        return str;
                    default:
                        break;
                }
                // Reached only for a mode other than MOD, MEDIA or PROG, returning the text "null"
                // rather than a null reference.
                return "null";
            }
        }

        public bool IsActived
        {
            get
            {
                // Any nonzero byte reads as active; the setter stores only 1 or 0 and raises
                // PropertyChanged for IsActived.
                if (is_actived != 0) return true;
                else return false;
            }
            set
            {
                if (value) is_actived = 1;
                else is_actived = 0;
                OnPropertyChanged("IsActived");
            }
        }

        public bool IsUsed
        {
            get
            {
                // A key counts as used when any of its six row masks is nonzero; trig_key must
                // hold at least six entries.
                for (int i = 0; i < 6; i++)
                {
                    if (trig_key[i] != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

    }

    [Serializable()]
    public class ComboKeyProg
    {
        public UInt32 uid;
        public UInt16 allStep;
        public byte nullA;
        public byte key_cnt;
        public ComboKey[] key;
        public ComboKeyProg()
        {
            // Every one of the 32 slots gets an empty ComboKey, so callers can index any slot
            // without a null check; the header fields stay zero.
            key=new ComboKey[32];
            for(int i=0;i<32;i++)
            {
                key[i] = new ComboKey();
            }
        }

    }

    /// <summary>
    /// Display row for one step of a ProgKey: it keeps the ProgKey reference and a zero-based step,
    /// and Name, Status and Interval read that step's entries from the shared arrays.
    /// </summary>
    public class ProgStep : INotifyPropertyChanged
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

        ProgKey pk;
        int step;
        int step_demo;
        public ProgStep(ProgKey pk, int curstep)
        {
            this.pk = pk;
            this.step = curstep;
            // The shown number is one-based, so step 0 appears as Step 1.
            Step = this.step + 1;
        }

        //----------------------以下属性用于UI界面绑定-------------------------


        public int Step
        {
            get { return step_demo; }
            set { step_demo = value; }
        }

        public string Name
        {
            get {
                // Type 0 reads keyRow and keyCol, type 1 reads mouseButton, and any other value
                // throws.
                if (pk.type[step] == 0)
                    return KeyList.keyStr[(int)pk.keyRow[step], (int)pk.keyCol[step]];
                else if (pk.type[step] == 1)
                    return KeyList.mouseStr[(int)pk.mouseButton[step]];
                else
                    throw new Exception("the step item Type is wrong");
            }
        }

        public string Status
        {
            get
            {
                // Status 1 shows as down; every other value, not only 0, shows as up.
                if (pk.status[step] == 1)
                    return "down";
                else
                    return "up";
            }
        }

        public string Interval
        {
            get
            {
                return pk.interval[step].ToString();
            }
            set
            {
                // The text is parsed with Convert.ToUInt16 and written straight into the shared
                // ProgKey: non-numeric text throws FormatException, values outside 0 to 65535
                // throw OverflowException, and null becomes 0.
                pk.interval[step] = Convert.ToUInt16(value);
                OnPropertyChanged("Interval");
            }
        }

    }
}
