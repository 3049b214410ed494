/*
 * Models one combo key: trigger key bits spread over six 32-bit words, plus the action it fires,
 * chosen by mode from a modifier, program or media part. TrigText and CMDText turn that data into
 * short display strings through the KeyList name tables, both capped at twelve characters plus an
 * ellipsis. Clone gives an independent copy for editing. Index and IsActived raise PropertyChanged
 * when set, so bound views refresh. IsUsed reports whether any trigger bit is set.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.U98
{
    [System.Serializable]
    public class ComboKey
    {
        public ComboKey()
        {
            // Six words, one per physical key row scanned in TrigText and IsUsed; a fresh slot has
            // no trigger bits, so IsUsed is false.
            this.trig_key = new uint[6];
        }

        /// <summary>
        /// Stores the caller's trigger array itself, not a copy, so later changes to that array
        /// show up here; isComboMode stays 0.
        /// </summary>
        public ComboKey(uint[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
        {
            this.index = index;
            this.trig_key = trig;
            this.mode = mode;
            // Going through the property sets is_actived to 1 and raises PropertyChanged, which
            // has no subscribers yet at this point.
            IsActived = true;
            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }

        /// <summary>
        /// Deep copy: the trigger array and the mod, prog and media parts are cloned, so edits to
        /// the copy leave this one alone. isComboMode is copied as well. A null mod, prog
        /// or media stays null in the copy.
        /// </summary>
        public ComboKey Clone()
        {
            ComboKey c = new ComboKey();
            c.index = this.index;
            c.is_actived = this.is_actived;
            c.isComboMode = this.isComboMode;
            c.trig_key = this.trig_key.Clone() as uint[];
            c.mode = this.mode;
            c.mod = this.mod == null ? null : this.mod.Clone();
            c.prog = this.prog == null ? null : this.prog.Clone();
            c.media = this.media == null ? null : this.media.Clone();

            return c;
        }

        public int index;
        public byte is_actived; // 有效性
        public byte isComboMode; // 组合键
        public uint[] trig_key; // 触发键
        public KEY_MODE mode;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot make the call fail.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
                this.OnPropertyChanged("Index");
            }
        }
        public string TrigText
        {
            get
            {
                string text = "";
                byte b = 0;
                byte b2 = 0;
                if (this.trig_key != null)
                {
                    // Walks 6 words times 18 masks from ScanValueList; a key counts as set when
                    // every bit of its mask is set in that row's word.
                    for (int i = 0; i < 6; i++)
                    {
                        for (int j = 0; j < 18; j++)
                        {
                            if ((this.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                            {
                                if (text != "")
                                {
                                    text += "+";
                                }
                                b = (byte)i;
                                b2 = (byte)j;
                                // The bit position is physical, so it is mapped to the
                                // application's row and column before the name is looked up in
                                // keyStr.
                                KeyList.PhyToAppIndex(ref b, ref b2);
                                text += KeyList.keyStr[b, b2];
                            }
                        }
                    }
                }
                // Caps the label: a 15-character result such as A+B+C+D+E+F+G+H keeps its first 12
                // characters and gains "...", giving A+B+C+D+E+F+... .
                if (text.Length > 12)
                {
                    text = text.Substring(0, 12) + "...";
                }
                return text;
            }
        }

        public string CMDText
        {
            get
            {
                switch (this.mode)
                {
                    // Type 0 is a keyboard key named by row and column. Type 1 is a mouse action,
                    // checked in the order button, wheel, X movement, Y movement, and the first
                    // nonzero one wins. Any other type gives an empty string.
                    case KEY_MODE.MOD:
                        if (this.mod.type == 0)
                        {
                            return KeyList.keyStr[this.mod.keyRow, this.mod.keyCol];
                        }
                        else if (this.mod.type == 1)
                        {
                            if (this.mod.mouseButton != 0)
                            {
                                return KeyList.mouseStr[this.mod.mouseButton];
                            }
                            else if (this.mod.mouseWheel != 0)
                            {
                                return KeyList.mouseStr[this.mod.mouseWheel];
                            }
                            else if ((short)this.mod.mouseX != 0)
                            {
                                // The cast reads the movement as a signed 16-bit value, so a raw
                                // 0xFFFF counts as negative and maps to index 9.
                                if ((short)this.mod.mouseX > 0)
                                    return KeyList.mouseStr[10]; // 右
                                else
                                    return KeyList.mouseStr[9]; // 左
                            }
                            else if (this.mod.mouseY != 0)
                            {
                                if ((short)this.mod.mouseY > 0)
                                    return KeyList.mouseStr[8]; // 下
                                else
                                    return KeyList.mouseStr[7]; // 上
                            }
                            return "";
                        }
                        else
                            return "";
                    case KEY_MODE.MEDIA:
                        // The column is the base-2 log of data truncated to an int, so data 8
                        // selects column 3; index is 1-based, hence the minus one.
                        return KeyList.mediaStr[media.index - 1, (int)System.Math.Log(media.data, 2)];
                    case KEY_MODE.PROG:
                        string text = "";
                        if (this.prog != null)
                        {
                            // Only steps whose status is 1 contribute; type 0 steps are named from
                            // the key table and all others from the mouse table, joined by +.
                            for (int i = 0; i < this.prog.step; i++)
                            {
                                if (this.prog.status[i] == 1)
                                {
                                    if (text != "")
                                    {
                                        text += "+";
                                    }
                                    if (this.prog.type[i] == 0)
                                    {
                                        text += KeyList.keyStr[this.prog.keyRow[i], this.prog.keyCol[i]];
                                    }
                                    else
                                    {
                                        text += KeyList.mouseStr[this.prog.mouseButton[i]];
                                    }
                                }
                            }
                        }
                        if (text.Length > 12)
                        {
                            text = text.Substring(0, 12) + "...";
                        }
                        return text;
                    default:
                        return "";
                }
            }
        }
        public bool IsActived
        {
            get
            {
                return this.is_actived != 0;
            }
            set
            {
                if (value)
                {
                    this.is_actived = 1;
                }
                else
                {
                    this.is_actived = 0;
                }
                this.OnPropertyChanged("IsActived");
            }
        }
        public bool IsUsed
        {
            get
            {
                // True as soon as any of the first six trigger words is nonzero; the active flag
                // and the action are not considered.
                for (int i = 0; i < 6; i++)
                {
                    if (this.trig_key[i] != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
