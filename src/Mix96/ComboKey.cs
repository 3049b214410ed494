/*
 * Describes one combo key. Six 32-bit trigger words select the physical keys that fire it, and
 * mode chooses which payload it performs: a mod key or mouse action, a media key, or a recorded
 * program. TrigText and CMDText build short display strings from these raw values by looking names
 * up in the KeyList tables. Index and IsActived raise PropertyChanged. Clone gives an independent
 * copy for editing.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace RenraDex.Keyboard.Mix96
{
    [Serializable]
    public class ComboKey
    {
        public int index;
        /// <summary>
        /// Stored as a byte. IsActived reads any nonzero value as true and writes back only 0 or 1.
        /// </summary>
        public byte is_actived;
        /// <summary>
        /// One word per trigger group. TrigText treats the j-th mask of KeyList.ScanValueList, when
        /// fully set in word i, as the key at group i, index j, so a zero word selects no key in
        /// that group.
        /// </summary>
        public uint[] trig_key;
        public KEY_MODE mode;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        public ComboKey()
        {
            // Six zeroed trigger words, so a freshly built key reports IsUsed as false.
            this.trig_key = new uint[6];
        }

        public ComboKey(uint[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
        {
            this.index = index;
            // Keeps the caller's array itself, not a copy, so later edits to that array show up
            // here.
            this.trig_key = trig;
            this.mode = mode;
            // Set through the property, so the stored byte becomes 1 and PropertyChanged is
            // raised, although no handler can be attached yet.
            this.IsActived = true;
            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }

        /// <summary>
        /// Deep copy: the trigger array and the mod, prog and media objects are cloned rather than
        /// shared, so editing the copy leaves the original intact; a null one stays null.
        /// </summary>
        public ComboKey Clone()
        {
            ComboKey ck = new ComboKey();
            ck.index = index;
            ck.is_actived = is_actived;
            ck.trig_key = (uint[])trig_key.Clone();
            ck.mode = mode;
            ck.mod = mod == null ? null : mod.Clone();
            ck.prog = prog == null ? null : prog.Clone();
            ck.media = media == null ? null : media.Clone();
            return ck;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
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
                // Writing the public index field directly raises no notification.
                this.index = value;
                this.OnPropertyChanged("Index");
            }
        }

        public string TrigText
        {
            get
            {
                string str = "";
                byte i;
                byte j;
                byte index = 0;
                byte group = 0;
                if (null != this.trig_key)
                {
                    // Scans 6 groups by 18 masks. A key counts only when every bit of its mask is
                    // set, and matches are joined with " + " in group order, then mask order.
                    for (i = 0; i < 6; i++)
                    {
                        for (j = 0; j < 18; j++)
                        {
                            if ((this.trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                            {
                                if (str != "")
                                {
                                    str += " + ";
                                }
                                group = i;
                                index = j;
                                // The scan position is physical. PhyToAppIndex rewrites group and
                                // index in place into the row and column that KeyList.keyStr is
                                // indexed by.
                                KeyList.PhyToAppIndex(ref group, ref index);
                                str += KeyList.keyStr[group, index];
                            }
                        }
                    }
                }

                // Long text is cut for display. For example, "CTRL + SHIFT + A" has 16 characters,
                // so it becomes its first 12, "CTRL + SHIFT", followed by "...".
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
                switch (this.mode)
                {
                    case KEY_MODE.MOD:
                        // Type 0 is a keyboard key named by its row and column, type 1 is a mouse
                        // action, and any other type shows as empty text.
                        if (0 == this.mod.type)
                        {
                            return KeyList.keyStr[this.mod.keyRow, this.mod.keyCol];
                        }
                        else if (1 == this.mod.type)
                        {
                            // 按键的鼠标功能
                            if (this.mod.mouseButton != 0)
                            {
                                // Mouse fields are tried in a fixed order: button, then wheel,
                                // then X, then Y. Only the first nonzero one is shown, and button
                                // and wheel values index mouseStr directly.
                                return KeyList.mouseStr[this.mod.mouseButton];
                            }
                            else if (this.mod.mouseWheel != 0)
                            {
                                return KeyList.mouseStr[this.mod.mouseWheel];
                            }
                            else if (this.mod.mouseX != 0)
                            {
                                // The cast reads the low 16 bits as signed, so a stored 0xFFFF is
                                // -1 and picks mouseStr[9], while a positive value picks
                                // mouseStr[10]. The Y branch below does the same with entries 8
                                // and 7.
                                if ((short)this.mod.mouseX > 0)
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
                                if ((short)this.mod.mouseY > 0)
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
                        // The row is the 1-based media index minus one, and the column is the
                        // base-2 logarithm of data, so data is expected to hold a single set bit.
                        // For example, data 2 gives column 1 and data 1 gives column 0.
                        return KeyList.mediaStr[this.media.index - 1,   // 媒体按键索引
                                        (int)Math.Log(this.media.data, 2)];  // 媒体按键数据
                    case KEY_MODE.PROG:
                        string str = "";
                        if (null != this.prog)
                        {
                            // Lists only steps whose status is 1, the presses. A type-0 step names
                            // a key and any other type names a mouse button. A null program yields
                            // empty text.
                            for (int i = 0; i < this.prog.step; i++)
                            {
                                if (1 == this.prog.status[i])
                                {
                                    if (str != "")
                                    {
                                        str += " + ";
                                    }
                                    if (0 == this.prog.type[i])
                                    {
                                        str += KeyList.keyStr[this.prog.keyRow[i], this.prog.keyCol[i]];
                                    }
                                    else
                                    {
                                        str += KeyList.mouseStr[this.prog.mouseButton[i]];
                                    }
                                }
                            }
                        }
                        if (str.Length > 12)
                        {
                            str = str.Substring(0, 12) + "...";
                        }
                        return str;
                    // Any other mode shows a fixed placeholder.
                    default:
                        return "无";
                }
            }
        }

        public bool IsActived
        {
            get
            {
                return 0 != this.is_actived;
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
                // Checks only the first six words and returns true as soon as one is nonzero.
                for (int i = 0; i < 6; i++)
                {
                    if (0 != this.trig_key[i])
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
