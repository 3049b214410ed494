/*
 * Models a keyboard combo: a set of trigger keys stored as six row bitmasks, plus one action
 * chosen by mode, which is a key or mouse action (mod), a media command or a recorded key and
 * mouse program. TrigText and CMDText turn that data into short display strings by looking names
 * up in KeyList tables, and cut anything longer than 12 characters. Index and IsActived raise
 * PropertyChanged when set through the properties, but the public fields behind them can be
 * written without an event. ComboKeyProg holds a fixed block of 32 such combos.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.SK75
{
    [Serializable]
    public class ComboKey
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Backing field for Index; writing it directly, as Clone does, raises no PropertyChanged.
        /// </summary>
        public int index;
        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                this.OnPropertyChanged("Index");
            }
        }

        public byte is_actived;

        /// <summary>
        /// Joins the names of all set trigger keys with "+": trig_key[i] is row i's bitmask, and
        /// column j counts as set only when every bit of KeyList.ScanValueList[j] is present. A
        /// null trig_key gives an empty string.
        /// </summary>
        public string TrigText
        {
            get
            {
                string trigText = "";
                byte row = 0, col = 0;

                if (trig_key != null)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        for (int j = 0; j < 15; j++)
                        {
                            if ((trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                            {
                                if (trigText != "")
                                {
                                    trigText = trigText + "+";
                                }
                                
                                row = (byte) i;
                                col = (byte) j;
                                // row and col are passed by reference, and the values
                                // PhyToAppIndex leaves in them select the keyStr entry, so the
                                // name table is not indexed by the raw bit position.
                                KeyList.PhyToAppIndex(ref row, ref col);
                                trigText = trigText + KeyList.keyStr[row, col];
                            }
                        }
                    }
                }

                // Text longer than 12 characters keeps its first 12 and gains "..", so a
                // 15-character result becomes 14 characters.
                if (trigText.Length > 12)
                {
                    trigText = trigText.Substring(0, 12) + "..";
                }

                return trigText;
            }
        }

        public byte isComboMode;

        /// <summary>
        /// Names the combo's action according to mode; any mode other than MOD, MEDIA or PROG shows
        /// "Disabled".
        /// </summary>
        public string CMDText
        {
            get
            {
                switch (mode)
                {
                    case KEY_MODE.MOD:
                        if (mod.type == 0)
                        {
                            return KeyList.keyStr[mod.keyRow, mod.keyCol];
                        }
                            
                        else if (mod.type == 1)
                        {
                            // Mouse fields are checked in a fixed priority: button, then wheel,
                            // then X, then Y movement; if all are zero the text is empty.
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
                                // Only the sign of the short-cast movement matters: a positive X
                                // picks mouseStr entry 10 and any other 9, while Y uses 8 or 7 the
                                // same way.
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
                                if ((short)mod.mouseY > 0)
                                {
                                    return KeyList.mouseStr[8];
                                }
                                else
                                {
                                    return KeyList.mouseStr[7];
                                }
                            }
                            else
                            {
                                return "";
                            }
                        }
                        else
                        {
                            return "";
                        }
                    case KEY_MODE.MEDIA:
                        // Log base 2 cut to an int gives the position of the highest set bit of
                        // media.data, so data 4 gives column 2; media.index is 1-based, so index 1
                        // reads row 0.
                        int bitOffset = (int)Math.Log(media.data, 2);
                        return KeyList.mediaStr[media.index - 1, bitOffset];
                    case KEY_MODE.PROG:
                        string progText = "";
                        if (prog != null)
                        {
                            // Only the first prog.step steps are read, and only those with status
                            // 1 appear, so each press is named once and its release is skipped;
                            // type 0 names a key, any other type a mouse button.
                            for (int i = 0; i < prog.step; i++)
                            {
                                if (prog.status[i] == 1)
                                {

                                    if (progText != "")
                                    {
                                        progText = progText + "+";
                                    }

                                    if (prog.type[i] == 0)
                                    {
                                        progText = progText + KeyList.keyStr[prog.keyRow[i], prog.keyCol[i]];
                                    }
                                    else
                                    {
                                        progText = progText + KeyList.mouseStr[prog.mouseButton[i]];
                                    }
                                }
                            }
                        }

                        if (progText.Length > 12)
                        {
                            progText = progText.Substring(0, 12) + "..";
                        }

                        return progText;

                    default:
                        return "Disabled";
                }
            }
        }

        public KEY_MODE mode;

        public uint[] trig_key;

        /// <summary>
        /// Exposes the is_actived byte as a bool: any nonzero value reads as true, and the setter
        /// stores only 1 or 0 before raising the event.
        /// </summary>
        public bool IsActived
        {
            get
            {
                if (is_actived == 0)
                {
                    return false;
                }

                return true;
            }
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
                this.OnPropertyChanged("IsActived");
            }
        }

        /// <summary>
        /// True when any of the six trigger row masks has a bit set; it reads trig_key directly, so
        /// the array must be present.
        /// </summary>
        public bool IsUsed
        {
            get
            {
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

        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        /// <summary>
        /// Allocates a zeroed six-row trigger, so a fresh combo reports IsUsed false; mod, prog and
        /// media stay null.
        /// </summary>
        public ComboKey()
        {
            trig_key = new uint[6];
        }
        public ComboKey(uint[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
        {
            this.index = index;
            // The caller's array is stored by reference, so later changes to it show up in this
            // combo.
            this.trig_key = trig;
            this.mode = mode;
            // Goes through the property, so is_actived becomes 1; isComboMode stays 0.
            this.IsActived = true;
            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }

        /// <summary>
        /// Deep copy; a null mod, prog or media stays null in the copy.
        /// </summary>
        public ComboKey Clone()
        {
            ComboKey clone = new ComboKey();

            clone.index = this.index;
            clone.is_actived = this.is_actived;
            clone.isComboMode = this.isComboMode;
            // Copying the trigger array keeps edits to the clone's triggers from reaching the
            // original; PropertyChanged subscribers are not carried over.
            clone.trig_key = (uint[])this.trig_key.Clone();

            clone.mode = this.mode;
            clone.mod = this.mod == null ? null : this.mod.Clone();
            clone.prog = this.prog == null ? null : this.prog.Clone();
            clone.media = this.media == null ? null : this.media.Clone();

            return clone;
        }
    }

    /// <summary>
    /// Holds 32 combo slots along with uid, allStep and key_cnt, which this constructor leaves at
    /// 0.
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
            key = new ComboKey[32];
            // Every slot gets its own empty ComboKey, so key[0] to key[31] are never null right
            // after construction.
            for (int i = 0; i < 32; i++)
            {
                key[i] = new ComboKey();
            }
        }
    }
}
