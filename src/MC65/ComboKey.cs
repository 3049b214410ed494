/*
 * Models one combo-key binding for the keyboard: five 32-bit trigger words mark which physical
 * keys fire the combo, and mode picks whether the output comes from a modifier or mouse action
 * (mod), a recorded key sequence (prog) or a media key (media). TrigText and CMDText turn these
 * raw fields into short display labels through the KeyList lookup tables, and the Index and
 * IsActived setters raise PropertyChanged for bound views. ComboKeyProg groups 32 such bindings,
 * each one preallocated empty.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.MC65
{
    [Serializable]
    public class ComboKey
    {
        public Int32 index;
        public byte is_actived;                   // 0:关 1:开
        public byte isComboMode;
        public UInt32[] trig_key;    // Byte0 BIT0 SCANCODE, Byte1 BIT8 Scancode
        public KEY_MODE mode;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        public ComboKey()
        {
            // TrigText and IsUsed both walk five groups, so this array must keep at least five
            // entries.
            trig_key = new UInt32[5];
        }

        public ComboKey(UInt32[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
        {
            this.index = index;
            // Stores the caller's array itself, not a copy, so later edits to trig also change
            // this combo.
            this.trig_key = trig;
            this.mode = mode;
            // Going through the property sets is_actived to 1; isComboMode is left at 0.
            this.IsActived = true;
            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }

        /// <summary>
        /// Deep copy, so editing the clone leaves this combo unchanged. A null mod, prog or media
        /// stays null in the copy.
        /// </summary>
        public ComboKey Clone()
        {
            ComboKey newck = new ComboKey();
            newck.index = this.index;
            newck.is_actived = this.is_actived;
            newck.isComboMode = this.isComboMode;
            newck.trig_key = (UInt32[])trig_key.Clone();
            newck.mode = this.mode;
            newck.mod = this.mod == null ? null : this.mod.Clone();
            newck.prog = this.prog == null ? null : this.prog.Clone();
            newck.media = this.media == null ? null : this.media.Clone();
            return newck;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public Int32 Index
        {
            get { return index; }
            set
            {
                index = value;
                // Bound views must listen for "MC_Index", not "Index", to catch changes here.
                OnPropertyChanged("MC_Index");
            }
        }

        public string TrigText
        {
            get
            {
                string text = "";
                Byte row_index = 0;
                Byte col_index = 0;
                if (trig_key != null)
                {
                    // Each group word carries up to 16 keys; a key counts as held only when every
                    // bit of its ScanValueList mask is set in that word.
                    for (int group = 0; group < 5; group++)
                    {
                        for (int key = 0; key < 16; key++)
                        {
                            if ((trig_key[group] & KeyList.ScanValueList[key]) == KeyList.ScanValueList[key])
                            {
                                if (text != "")
                                {
                                    text += " + ";
                                }
                                row_index = (byte)group;
                                col_index = (byte)key;
                                // Turns the physical group and key position into the row and
                                // column that keyStr is laid out by.
                                KeyList.PhyToAppIndex(ref row_index, ref col_index);
                                text += KeyList.keyStr[row_index, col_index];
                            }
                        }
                    }
                }

                // Caps the label at 12 characters: "A + B + C + D" is 13 long, so it shows as "A +
                // B + C + ...".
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
                // Builds the label from whichever of mod, media or prog matches mode; mod or media
                // must be non-null for the MOD and MEDIA cases, while a null prog just gives an
                // empty label.
                switch (mode)
                {
                    case KEY_MODE.MOD:
                        if (mod.type == 0)          // 鍵盤
                        {
                            return KeyList.keyStr[mod.keyRow, mod.keyCol];
                        }
                        else if (mod.type == 1)     // 滑鼠
                        {
                            // Mouse fields are checked in a fixed order, button, wheel, X, then Y,
                            // and the first nonzero one decides the label, so a mod with both a
                            // button and movement shows only the button.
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
                                // The cast reads the low 16 bits as a signed value, so a raw
                                // 0xFFFF counts as -1 and picks mouseStr[9].
                                if ((short)mod.mouseX > 0) //机能码加上X的正值
                                {
                                    return KeyList.mouseStr[10];
                                }
                                else //机能码加上X的负值
                                {
                                    return KeyList.mouseStr[9];
                                }
                            }
                            else if (mod.mouseY != 0)
                            {
                                if ((short)mod.mouseY > 0)//机能码加上Y的正值
                                {
                                    return KeyList.mouseStr[8];
                                }
                                else//机能码加上Y的负值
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
                        int index = 0;
                        // Treats data as a single bit and takes its position: data 0x08 gives log2
                        // = 3, so column 3; media.index is 1-based, hence the -1 on the row.
                        index = (int)Math.Log((double)media.data, 2);
                        return KeyList.mediaStr[(media.index - 1), index];

                    case KEY_MODE.PROG:
                        string text = "";
                        if (prog != null)
                        {
                            // Only steps with status 1 (press) are listed and releases are
                            // skipped, so a press-release pair of one key yields a single label.
                            for (int step = 0; step < prog.step; step++)
                            {
                                if (prog.status[step] == 1)
                                {
                                    if (text != "")
                                    {
                                        text += " + ";
                                    }

                                    // Type 0 is a keyboard key; any other type is read as a mouse
                                    // button.
                                    if (prog.type[step] == 0)
                                    {
                                        text += KeyList.keyStr[prog.keyRow[step], prog.keyCol[step]];
                                    }
                                    else
                                    {
                                        text += KeyList.mouseStr[prog.mouseButton[step]];
                                    }
                                }
                            }
                        }

                        // Same 12-character cap as TrigText.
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
                // Any nonzero byte, such as one from loaded data, reads as active, while the
                // setter only ever writes 0 or 1.
                if (is_actived != 0x00)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    is_actived = 0x01;
                else
                    is_actived = 0x00;

                OnPropertyChanged("IsActived");
            }
        }

        public bool IsUsed
        {
            get
            {
                for (int group = 0; group < 5; group++)     //非空键
                {
                    // A combo counts as used as soon as any one of its five trigger words is
                    // nonzero.
                    if (trig_key[group] != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    [Serializable]
    public class ComboKeyProg
    {
        public UInt32 uid;
        public UInt16 allStep;
        public byte nullA;
        public byte key_cnt;
        public ComboKey[] key;

        public ComboKeyProg()
        {
            // Each of the 32 slots starts as an empty ComboKey with zeroed triggers, so IsUsed is
            // false until its triggers are filled in.
            key = new ComboKey[32];
            for (int i = 0; i < 32; i++)
            {
                key[i] = new ComboKey();
            }
        }
    }
}
