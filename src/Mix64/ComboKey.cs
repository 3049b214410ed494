/*
 * Holds one combo-key binding: a trigger bitmask of five 32-bit words, a mode, and up to three
 * action payloads, of which mode selects the one that is read. It also builds display strings and
 * raises change notices for bound views. TrigText tests each trigger word against
 * KeyList.ScanValueList and names the matches through KeyList.PhyToAppIndex and keyStr. CMDText
 * turns the mode-selected payload into a name. Clone deep-copies the trigger array and clones each
 * non-null payload.
 */
using System;
using System.ComponentModel;


namespace RenraDex.Keyboard.Mix64
{
    [Serializable]
    public class ComboKey : INotifyPropertyChanged
    {
        public int index;                 // 0- (组合键数量 - 1)
        /// <summary>
        /// Any nonzero value reads as active through IsActived, whose setter writes only 1 or 0.
        /// </summary>
        public byte is_actived;          
        /// <summary>
        /// TrigText and IsUsed read indexes 0 to 4 unconditionally in IsUsed, so this array must be
        /// non-null with at least five words there.
        /// </summary>
        public uint[] trig_key;//5*4bytes
        public KEY_MODE mode;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
        /// <summary>
        /// Parameterless constructor leaves mod, prog and media null, so CMDText on such an
        /// instance hits a null reference.
        /// </summary>
        public ComboKey() { trig_key = new uint[5]; }
        /// <summary>
        /// The trigger array is stored as the same reference the caller passed, so later changes to
        /// it show through here. Setting IsActived also raises a notice, but nothing is subscribed
        /// yet.
        /// </summary>
        public ComboKey(uint[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
        {
            this.index = index;
            this.trig_key = trig;
            this.mode = mode;
            this.IsActived = true;
            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }
        /// <summary>
        /// trig_key must be non-null here, since its Clone is called directly. is_actived is copied
        /// as a field, so no change notice is raised on the copy.
        /// </summary>
        public ComboKey Clone()
        {
            return new ComboKey
            {
                index = index,
                is_actived = is_actived,
                trig_key = trig_key.Clone() as uint[],
                mode = mode,
                mod = mod == null ? null : mod.Clone(),
                prog = prog == null ? null : prog.Clone(),
                media = media == null ? null : media.Clone()
            };
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// The setter raises the notice under the name ShowIndex, not Index, so bindings must
        /// listen for that name.
        /// </summary>
        public int Index
        {
            set
            {
                this.index = value;
                this.OnPropertyChanged("ShowIndex");
            }
            get
            {
                return this.index;
            }
        }

        public string TrigText
        {
            get
            {
                string trigText = "";
                byte row = 0, col = 0;
                if (this.trig_key != null)
                {
                    // Word i is the physical row and bit mask j the column. A key counts only when
                    // every bit of its ScanValueList mask is set. For example, two matching
                    // columns in row 0 give "name1 + name2".
                    for (int i = 0; i < 5; i++)
                    {
                        for (int j = 0; j < 14; j++)
                        {
                            if ((this.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                            {
                                if (trigText != "")
                                {
                                    trigText += " + ";
                                }
                                // Row and column are copied into byte locals because PhyToAppIndex
                                // rewrites them by reference into the indexes keyStr uses.
                                row = (byte)i;
                                col = (byte)j;
                                KeyList.PhyToAppIndex(ref row, ref col);
                                trigText += KeyList.keyStr[row, col];
                            }
                        }
                    }
                }
                // Longer text is cut to 12 characters plus "...", so a 20-character list shows as
                // 15 characters.
                if (trigText.Length > 12)
                {
                    trigText = trigText.Substring(0, 12) + "...";
                }

                return trigText;
            }
        }
        public string CMDText
        {
            get
            {
                switch (this.mode)
                {
                    case KEY_MODE.MOD:
                        // Type 0 names a keyboard key by row and column, and type 1 a mouse
                        // action. Any other type yields an empty string.
                        if (this.mod.type == 0)
                        {
                            return KeyList.keyStr[this.mod.keyRow, this.mod.keyCol];
                        }
                        else if (this.mod.type == 1)
                        {
                            // Mouse fields are checked in a fixed priority: button, then wheel,
                            // then X, then Y. Only the first nonzero field is named.
                            if (this.mod.mouseButton != 0)
                            {
                                return KeyList.mouseStr[this.mod.mouseButton];
                            }
                            else if (this.mod.mouseWheel != 0)
                            {
                                return KeyList.mouseStr[this.mod.mouseWheel];
                            }
                            else if ((short)(this.mod.mouseX) != 0)
                            {
                                if ((short)(this.mod.mouseX) > 0)
                                {
                                    return KeyList.mouseStr[10];
                                }
                                else
                                {
                                    return KeyList.mouseStr[9];
                                }
                            }
                            else if (this.mod.mouseY != 0)
                            {
                                if ((short)(this.mod.mouseY) > 0)
                                {
                                    return KeyList.mouseStr[8];
                                }
                                else
                                {
                                    return KeyList.mouseStr[7];
                                }
                            }
                            return "";
                        }
                        return "";

                    case KEY_MODE.MEDIA:
                        // Media index is 1-based for the row. The column is the base-2 log of
                        // data, so a data value of 8 selects column 3.
                        return KeyList.mediaStr[this.media.index - 1, (int)Math.Log((double)this.media.data, 2)];

                    case KEY_MODE.PROG:
                        string text = "";
                        if (this.prog != null)
                        {
                            // Only steps whose status is 1 are listed; other steps are skipped.
                            // Type 0 steps give key names, and every other type is looked up as a
                            // mouse button.
                            for (int j = 0; j < (int)this.prog.step; j++)
                            {
                                if (this.prog.status[j] == 1)
                                {
                                    if (text != "")
                                    {
                                        text += " + ";
                                    }
                                    if (this.prog.type[j] == 0)
                                    {
                                        text += KeyList.keyStr[(int)this.prog.keyRow[j], (int)this.prog.keyCol[j]];
                                    }
                                    else
                                    {
                                        text += KeyList.mouseStr[(int)this.prog.mouseButton[j]];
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
                        return "未定义";
                }
            }
        }

        public bool IsActived
        {
            get
            {
                if (this.is_actived != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
                    this.is_actived = 1;
                else
                    this.is_actived = 0;
                this.OnPropertyChanged("IsActived");
            }
        }

        public bool IsUsed
        {
            // True as soon as any of the five trigger words is nonzero. An all-zero trigger means
            // the slot is unused.
            get
            {
                for (int i = 0; i < 5; i++)
                {
                    if (this.trig_key[i] != 0)
                        return true;
                }
                return false;
            }
        }
    }
}
