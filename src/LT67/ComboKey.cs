/*
 * Models a key combination: five trigger words mark which keys must be held, and mode picks one
 * action among a key-or-mouse action (mod), a recorded step program (prog) or a media command.
 * TrigText and CMDText turn these raw fields into short labels, looking names up in KeyList tables
 * and cutting long ones to twelve characters. ComboKeyProg preallocates a table of 32 combos, and
 * ProgStep exposes one step of a ProgKey to bound views, writing interval edits straight back into
 * that program.
 */
using RenraDex.Keyboard.Class;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// Public fields hold the stored form (byte flags, trigger words); the properties convert or
    /// format them, and only Index and IsActived raise PropertyChanged.
    /// </summary>
    [Serializable]
    public class ComboKey
    {
        public int index;
        /// <summary>
        /// 0 means inactive and any nonzero value active; IsActived reads and writes it as a bool.
        /// </summary>
        public byte is_actived;
        public byte isComboMode;
        /// <summary>
        /// One word per row scanned by TrigText; within a word, the bits matched against
        /// KeyList.ScanValueList give the column, so the combo is the set of all bits set here.
        /// </summary>
        public uint[] trig_key;
        /// <summary>
        /// Selects which of mod, prog or media CMDText reads; the other two may be null.
        /// </summary>
        public KEY_MODE mode;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        /// <summary>
        /// Only the trigger array is allocated; mod, prog and media stay null, so CMDText on such
        /// an object needs them set first.
        /// </summary>
        public ComboKey()
        {
            this.trig_key = new uint[5];
        }

        public ComboKey(uint[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
        {
            this.index = index;
            // The caller's array is kept by reference, not copied, so later changes to it show up
            // in this combo.
            this.trig_key = trig;
            this.mode = mode;
            // Goes through the property, which stores 1; no handler can be subscribed yet, so
            // nothing is raised.
            this.IsActived = true;
            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }

        /// <summary>
        /// Deep copy of the trigger words and action parts, so editing the copy leaves this one
        /// unchanged.
        /// </summary>
        public ComboKey Clone()
        {
            ComboKey key = new ComboKey();
            key.index = this.index;
            // Flag bytes are copied directly rather than through IsActived, so cloning raises no
            // PropertyChanged.
            key.is_actived = this.is_actived;
            key.isComboMode = this.isComboMode;
            key.trig_key = (uint[])this.trig_key.Clone();
            key.mode = this.mode;
            // Null parts stay null in the copy, so cloning a default-constructed combo works.
            key.mod = this.mod == null ? null : this.mod.Clone();
            key.prog = this.prog == null ? null : this.prog.Clone();
            key.media = this.media == null ? null : this.media.Clone();

            return key;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public int Index
        {
            set
            {
                this.index = value;
                OnPropertyChanged("Index");
            }
            get
            {
                return index;
            }
        }

        /// <summary>
        /// Scans rows 0–4 and columns 0–14 in that order, so names appear row by row, joined by
        /// "+".
        /// </summary>
        public string TrigText
        {
            get
            {
                string key;
                byte row = 0;
                byte col = 0;
                key = "";

                if (this.trig_key != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        for (int j = 0; j < 15; j++)
                        {
                            // A match needs every bit of the column's scan value set, not just
                            // some of them.
                            if ((this.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                            {
                                if (key != "")
                                {
                                    key += "+";
                                }
                                // row and col are reset from the loop counters for each match
                                // because PhyToAppIndex rewrites them in place to the position
                                // keyStr uses.
                                row = (byte)i;
                                col = (byte)j;
                                KeyList.PhyToAppIndex(ref row, ref col);
                                key += KeyList.keyStr[row, col];
                            }

                        }
                    }
                }

                // Labels longer than 12 characters keep their first 12 plus "...", so a
                // 15-character join becomes 15 characters again; an empty label stays empty.
                if (key.Length > 12)
                {
                    key = key.Substring(0, 12) + "...";
                }

                return key;
            }

        }

        /// <summary>
        /// MOD and MEDIA read mod and media directly, PROG returns "" for a null prog, and any
        /// other mode returns "".
        /// </summary>
        public string CMDText
        {
            get
            {
                switch (this.mode)
                {
                    case KEY_MODE.MOD:
                        if (this.mod.type == (byte)MODKEY_TYPE.KEY)
                        {
                            return KeyList.keyStr[this.mod.keyRow, this.mod.keyCol];
                        }
                        else if (this.mod.type == (byte)MODKEY_TYPE.MOUSE)
                        {
                            // Mouse fields are checked in a fixed priority: button, wheel,
                            // horizontal, then vertical movement; the first nonzero one names the
                            // action.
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
                                if ((short)this.mod.mouseX > 0)
                                {
                                    return KeyList.mouseStr[(int)MouseWheelIndex.X_UP];
                                }
                                else
                                {
                                    return KeyList.mouseStr[(int)MouseWheelIndex.X_DOWN];
                                }
                            }
                            else if (this.mod.mouseY != 0)
                            {
                                if ((short)this.mod.mouseY > 0)
                                {
                                    return KeyList.mouseStr[(int)MouseWheelIndex.Y_UP];
                                }
                                else
                                {
                                    return KeyList.mouseStr[(int)MouseWheelIndex.Y_DOWN];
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
                        // Row is media.index - 1, so index is 1-based; column is log2 of data
                        // truncated to int, e.g. index 2 and data 8 give row 1, column 3, and data
                        // 6 (log about 2.58) gives column 2.
                        return KeyList.mediaStr[this.media.index - 1, (int)Math.Log(this.media.data, 2)];
                    case KEY_MODE.PROG:
                        string key = "";

                        if (prog != null)
                        {
                            // Only PRESS steps are listed, in program order up to prog.step, so a
                            // press and its later release yield one name; non-KEY steps are named
                            // as mouse buttons.
                            for (int i = 0; i < prog.step; i++)
                            {
                                if (this.prog.status[i] == (byte)MODKEY_CONTROL.PRESS)
                                {
                                    if (key != "")
                                    {
                                        key += "+";
                                    }
                                    if (this.prog.type[i] == (byte)MODKEY_TYPE.KEY)
                                    {
                                        key += KeyList.keyStr[this.prog.keyRow[i], this.prog.keyCol[i]];
                                    }
                                    else
                                    {
                                        key += KeyList.mouseStr[this.prog.mouseButton[i]];
                                    }
                                }
                            }
                        }

                        if (key.Length > 12)
                        {
                            key = key.Substring(0, 12) + "...";
                        }

                        return key;
                    default:
                        return "";
                }
            }
        }

        public bool IsActived
        {
            set
            {
                if (value == true)
                {
                    this.is_actived = 1;
                }
                else
                {
                    this.is_actived = 0;
                }
                OnPropertyChanged("IsActived");
            }
            get
            {
                if (this.is_actived != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when any of the five trigger words has a bit set; an all-zero trigger counts as
        /// unused whatever the mode or action.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                for (int i = 0; i < 5; i++)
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

    /// <summary>
    /// Every one of the 32 slots is built by the default constructor, so each has its own five-word
    /// trigger array and starts unused and inactive.
    /// </summary>
    [Serializable]
    public class ComboKeyProg
    {
        public uint uid;
        public UInt16 allStep;
        public byte nullA;
        public byte key_cnt;
        public ComboKey[] key;

        public ComboKeyProg()
        {
            this.key = new ComboKey[32];
            for (int i = 0; i < 32; i++)
            {
                this.key[i] = new ComboKey();
            }
        }
    }

    /// <summary>
    /// Keeps a reference to the program, not a copy, so Interval edits land in the program's
    /// interval array.
    /// </summary>
    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private ProgKey prog;
        private int index;
        private int step;
        public ProgStep(ProgKey pk, int curstep)
        {
            this.prog = pk;
            // index is the 0-based position in the program's arrays; Step is the 1-based number
            // shown, so index 0 shows as 1.
            this.index = curstep;
            this.Step = this.index + 1;
        }

        public int Step
        {
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }
        public string Name
        {
            get
            {
                // KEY steps are named from keyStr, MOUSE steps from mouseStr, and any other type
                // throws.
                if (this.prog.type[this.index] == (byte)MODKEY_TYPE.KEY)
                {
                    return KeyList.keyStr[this.prog.keyRow[this.index], this.prog.keyCol[this.index]];
                }
                else
                    if (this.prog.type[this.index] == (byte)MODKEY_TYPE.MOUSE)
                    {
                        return KeyList.mouseStr[this.prog.mouseButton[this.index]];
                    }
                    else
                    {
                        throw new Exception("Name 类型错误");
                    }
            }
        }

        public string Status
        {
            get
            {
                // Any status other than PRESS gets the release label.
                if (this.prog.status[this.index] == (byte)MODKEY_CONTROL.PRESS)
                {
                    return "键按下";
                }
                else
                {
                    return "键放开";
                }
            }
        }
        public string Interval
        {
            get
            {
                return this.prog.interval[this.index].ToString();
            }
            set
            {
                // Convert.ToUInt16 throws FormatException on non-numeric text and
                // OverflowException outside 0–65535 before anything is stored; PropertyChanged
                // fires only after a successful write.
                this.prog.interval[this.index] = Convert.ToUInt16(value);
                OnPropertyChanged("Interval");
            }
        }
    }
}
