/*
 * Describes one combo entry: five trigger words whose set bits mark the keys that fire it, a mode
 * choosing which of a modifier, program or media action it sends, and an active flag kept as a
 * byte. TrigText and CMDText turn this raw data into short display strings by looking names up in
 * KeyList tables. The Index and IsActived setters raise PropertyChanged so a bound view can
 * refresh. Clone gives an independent copy for editing.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.LT64
{
    [Serializable]
    public class ComboKey
    {
        /// <summary>
        /// Position of this entry; the Index property wraps it and raises a change notice, but
        /// writing the field directly does not.
        /// </summary>
        public int index;
        /// <summary>
        /// Set to 0 or 1 by IsActived; any nonzero value reads as active.
        /// </summary>
        public byte is_actived;
        public byte isComboMode;
        /// <summary>
        /// Five bitmask words, one per scan group i. When a word contains every bit of
        /// KeyList.ScanValueList[j], physical key (i, j) is part of the trigger. TrigText and
        /// IsUsed read exactly five entries.
        /// </summary>
        public uint[] trig_key;
        /// <summary>
        /// Chooses which of mod, media or prog CMDText reads; the other two are ignored for
        /// display.
        /// </summary>
        public KEY_MODE mode;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves mod, prog and media null and the entry inactive with all trigger bits clear, so
        /// IsUsed is false.
        /// </summary>
        public ComboKey()
        {
            trig_key = new uint[5];
        }

        /// <summary>
        /// Keeps the given trigger array by reference without copying it. It marks the entry active
        /// through IsActived, whose change notice goes nowhere because no handler can be attached
        /// yet.
        /// </summary>
        public ComboKey(uint[] trig, int index,
                        KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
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
        /// trig_key is cloned without a null check, so it must be set before copying.
        /// </summary>
        public ComboKey Clone()
        {
            // Deep copy; a null mod, prog or media stays null in the copy.
            return new ComboKey
            {
                index = this.index,
                is_actived = this.is_actived,
                isComboMode = this.isComboMode,
                trig_key = (uint[])this.trig_key.Clone(),
                mode = this.mode,
                mod = this.mod == null ? null : this.mod.Clone(),
                prog = this.prog == null ? null : this.prog.Clone(),
                media = this.media == null ? null : this.media.Clone()
            };
        }

        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(4256));
            }
        }

        public string TrigText
        {
            get
            {
                string text = "";
                byte appi = 0;
                byte appj = 0;
                if (trig_key != null)
                {
                    // Walks all 5 words and all 14 masks in order, so names come out grouped by
                    // word and then by mask position.
                    for (int i = 0; i < 5; i++)
                    {
                        for (int j = 0; j < 14; j++)
                        {
                            if ((trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                            {
                                // A joining string goes between names but not before the first.
                                if (text != "")
                                {
                                    text += ObfuscatorRuntime.HiddenStrings.Get(4230);
                                }
                                // The physical pair (i, j) is passed by ref to PhyToAppIndex, and
                                // the pair it leaves behind is the row and column used for keyStr.
                                appi = (byte)i;
                                appj = (byte)j;
                                KeyList.PhyToAppIndex(ref appi, ref appj);
                                text += KeyList.keyStr[appi, appj];
                            }
                        }
                    }
                }
                // Long lists are cut to their first 12 characters plus a suffix string. For
                // example, a 20-character list keeps 12 characters and then the suffix; 12
                // characters or fewer are kept whole.
                if (text.Length > 12)
                {
                    text = text.Substring(0, 12) + ObfuscatorRuntime.HiddenStrings.Get(25140);
                }
                return text;
            }
        }

        public string CMDText
        {
            get
            {
                // Each mode reads only its own action object, and MOD and MEDIA expect that object
                // to be non-null.
                switch (mode)
                {
                    case KEY_MODE.MOD:
                        // type 0 is a keyboard key shown by its keyStr name, type 1 is a mouse
                        // action, and any other type shows nothing.
                        if (mod.type == 0)
                        {
                            return KeyList.keyStr[mod.keyRow, mod.keyCol];
                        }
                        else if (mod.type == 1)
                        {
                            // Mouse fields are tested in the order button, wheel, X, Y, and the
                            // first nonzero one decides the label, so a button wins over any
                            // movement.
                            if (mod.mouseButton != 0)
                            {
                                return KeyList.mouseStr[mod.mouseButton];
                            }
                            else if (mod.mouseWheel != 0)
                            {
                                return KeyList.mouseStr[mod.mouseWheel];
                            }
                            else if ((short)mod.mouseX != 0)
                            {
                                // X is read as a signed 16-bit value, so a positive value picks
                                // mouseStr[10] and a negative one picks [9]. For example, 0xFFFF
                                // casts to -1 and picks 9.
                                if ((short)mod.mouseX > 0)
                                    return KeyList.mouseStr[10];
                                else
                                    return KeyList.mouseStr[9];
                            }
                            else if (mod.mouseY != 0)
                            {
                                // Y uses the same signed reading: a positive value picks
                                // mouseStr[8] and a negative one picks [7].
                                if ((short)mod.mouseY > 0)
                                    return KeyList.mouseStr[8];
                                else
                                    return KeyList.mouseStr[7];
                            }
                            // Type 1 with every mouse field zero yields an empty label.
                            return "";
                        }
                        else
                        {
                            return "";
                        }
                    case KEY_MODE.MEDIA:
                        // media.index is 1-based for the table row, and data is treated as a
                        // single set bit whose position is the column. For example, index 1 and
                        // data 2 give mediaStr[0, 1].
                        return KeyList.mediaStr[media.index - 1, (int)Math.Log(media.data, 2)];
                    case KEY_MODE.PROG:
                        string text = "";
                        if (prog != null)
                        {
                            // Only the first prog.step steps are read, and only those with status
                            // 1 are listed. Type 0 steps show a key name and any other type shows
                            // a mouse button name.
                            for (int i = 0; i < prog.step; i++)
                            {
                                if (prog.status[i] == 1)
                                {
                                    if (text != "")
                                    {
                                        text += ObfuscatorRuntime.HiddenStrings.Get(4230);
                                    }
                                    if (prog.type[i] == 0)
                                    {
                                        text += KeyList.keyStr[prog.keyRow[i], prog.keyCol[i]];
                                    }
                                    else
                                    {
                                        text += KeyList.mouseStr[prog.mouseButton[i]];
                                    }
                                }
                            }
                        }
                        // Uses the same 12-character cut as TrigText, with its own suffix string.
                        if (text.Length > 12)
                        {
                            text = text.Substring(0, 12) + ObfuscatorRuntime.HiddenStrings.Get(20218);
                        }
                        return text;
                    default:
                        // Modes other than MOD, MEDIA and PROG get a fixed label.
                        return ObfuscatorRuntime.HiddenStrings.Get(25152);
                }
            }
        }

        /// <summary>
        /// Wraps is_actived as a bool. The setter always raises PropertyChanged, even when the
        /// value is unchanged.
        /// </summary>
        public bool IsActived
        {
            get { return is_actived == 0 ? false : true; }
            set
            {
                if (value)
                {
                    is_actived = 1;
                }
                else
                {
                    is_actived = 0;
                }
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(18576));
            }
        }

        /// <summary>
        /// True when any of the five trigger words has a bit set. trig_key must be non-null and
        /// hold at least five entries.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                for (int i = 0; i < 5; i++)
                {
                    if (trig_key[i] != 0x00)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

}
