/*
 * Holds one combo binding and renders both of its sides as short display strings. The trigger is a
 * pattern of five bitmask words, and the action is chosen by mode as a modifier key or mouse
 * action, a macro program, or a media key. TrigText tests each of the five words against fourteen
 * scan values and maps each hit from physical to application position before naming it. CMDText
 * reads only the object that matches the current mode. Only the Index and IsActived setters raise
 * PropertyChanged, and Clone gives a copy whose arrays and sub-objects are separate from the
 * source.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.M64F
{
    [System.Serializable]
    public class ComboKey
    {
        public int index;
        public byte is_actived;
        public byte isComboMode;

        /// <summary>
        /// One word per row, five rows, with each key in the row marked by bits that
        /// KeyList.ScanValueList gives; TrigText and IsUsed read indices 0 to 4, so the array needs
        /// at least five elements.
        /// </summary>
        public uint[] trig_key;

        public KEY_MODE mode;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        public ComboKey() {
			trig_key = new uint[5];
		}
        /// <summary>
        /// The array passed as trig is stored as is, so later changes the caller makes to it show
        /// through this object; the object also starts out active, while isComboMode is left at 0.
        /// </summary>
        public ComboKey(uint[] trig, int index,KEY_MODE mode,ModKey mod,ProgKey prog,MediaKey media) {
            this.index = index;
            this.trig_key = trig;
            this.mode = mode;
            this.IsActived = true;
            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }

        /// <summary>
        /// Deep copy of trig_key, mod, prog and media; a null mod, prog or media stays null.
        /// </summary>
        public ComboKey Clone()
        {
            ComboKey c = new ComboKey();
            c.index = this.index;
            c.is_actived = this.is_actived;
            c.isComboMode = this.isComboMode;
            // Cloning the array gives a new one, so editing the copy's triggers leaves the source
            // unchanged; a null trig_key throws here.
            c.trig_key = (uint[])(this.trig_key.Clone());
            c.mode = this.mode;
            c.mod = this.mod == null ? null : this.mod.Clone();
            c.prog = this.prog == null ? null : this.prog.Clone();
            c.media = this.media == null ? null : this.media.Clone();
            return c;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the event is null, so raising it does nothing.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        public int Index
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
                string name = "";
                byte kRow = 0;
                byte kCol = 0;
                if (this.trig_key != null)
                {
                    for (int ks = 0; ks < 5; ks++)
                    {
                        for (int i = 0; i < 14; i++)
                        {
                            // A key counts only when every bit of its scan value is set in that
                            // row's word, not just some of them.
                            if ((this.trig_key[ks] & KeyList.ScanValueList[i]) == KeyList.ScanValueList[i])
                            {
                                if (name != "")
                                {
                                    name += "+";
                                }
                                kRow = (byte)ks;
                                kCol = (byte)i;
                                // PhyToAppIndex rewrites kRow and kCol through ref, so keyStr is
                                // indexed by the converted position, not by the scan position.
                                KeyList.PhyToAppIndex(ref kRow, ref kCol);
                                name += KeyList.keyStr[kRow, kCol];
                            }
                        }
                    }
                }
                // For example, "Ctrl+Shift+A" has 12 characters and is kept, while
                // "Ctrl+Shift+Tab" has 14 and becomes "Ctrl+Shift+T...".
                if (name.Length > 12)
                    name = name.Substring(0, 12) + "...";
                return name;
            }
        }
        public string CMDText
        {
            get
            {
                switch (this.mode)
                {
                    case KEY_MODE.MOD:
                        // Type 0 names a keyboard key by row and column. Type 1 is a mouse action,
                        // checked in the order button, wheel, X, Y, so only the first nonzero
                        // field is shown. Any other type gives an empty string.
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
                            else if (this.mod.mouseX != 0)
                            {
                                // The cast to short reads the value as signed, so a raw 0xFFFF
                                // counts as -1 and selects entry 9, while a positive value selects
                                // entry 10.
                                if ((short)this.mod.mouseX > 0)
                                    return KeyList.mouseStr[10];
                                else
                                    return KeyList.mouseStr[9];
                            }
                            else if (this.mod.mouseY != 0)
                            {
                                if ((short)this.mod.mouseY > 0)
                                    return KeyList.mouseStr[8];
                                else
                                    return KeyList.mouseStr[7];
                            }
                            else
                                return "";
                        }
                        else
                            return "";
                    case KEY_MODE.MEDIA:
                        // data is read as a single-bit flag whose bit position is found by Log2,
                        // and index counts from 1; for example, index 2 with data 8 reads
                        // mediaStr[1, 3].
                        return KeyList.mediaStr[media.index - 1, (int)System.Math.Log(media.data, 2)];
                    case KEY_MODE.PROG:
                        string name = "";
                        if (this.prog != null)
                        {
                            // Only steps with status 1 are named, so a key that is pressed and
                            // then released shows up once; step types other than 0 are named from
                            // the mouse table.
                            for (int i = 0; i < prog.step; ++i)
                            {
                                if (this.prog.status[i] == 1)
                                {
                                    if (name != "")
                                        name += "+";
                                    if (this.prog.type[i] == 0)
                                        name += KeyList.keyStr[this.prog.keyRow[i], this.prog.keyCol[i]];
                                    else
                                        name += KeyList.mouseStr[this.prog.mouseButton[i]];
                                }
                            }
                        }
                        if (name.Length > 12)
                            name = name.Substring(0, 12) + "...";
                        return name;
                    default:
                        // Any other mode shows a fixed placeholder string.
                        return "无";
                }
            }

        }

        public bool IsActived
        {
            get
            {
                // Any nonzero byte counts as active, while the setter only ever writes 1 or 0.
                if (this.is_actived == 0) return false;
                else
                    return true;

            }
            set
            {
                if (value == true)
                    this.is_actived = 1;
                else
                    this.is_actived = 0;
                OnPropertyChanged("IsActived");
            }
        }
        public bool IsUsed
        {
            get
            {
                // A combo counts as used as soon as any of the five trigger words has a bit set.
                for (int i = 0; i < 5; i++)
                {
                    if(this.trig_key[i]!=0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

  

    }
}
