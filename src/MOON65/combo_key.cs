/*
 * Describes one combo key: five trigger masks, one per row, plus an action chosen by mode from a
 * modifier or mouse action, a macro or a media key. TrigText and CMDText turn these into short
 * display strings through the KeyList tables, both cut to 12 characters plus an ellipsis.
 * combo_key_prog holds 32 such entries, each allocated up front so none starts null.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace RenraDex.Keyboard.MOON65
{
    [Serializable]
    public class combo_key
    {
        public int index;
        public byte is_actived;
        public byte is_combo;
        /// <summary>
        /// Five bit masks indexed by row. A key counts as pressed when every bit of its
        /// SCAN_VALUE_LIST entry is set.
        /// </summary>
        public uint[] trig_key;                            /* 最多5键碰撞 */
        public key_mode_t mode;
        public mod_key mod;
        public prog_key prog;
        public media_key media;

        /* notify property changed */
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the Index and IsActived setters raise this.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public int Index
        {
            get { return index; }
            set { index = value; OnPropertyChanged("Index"); }
        }

        public string TrigText
        {
            get
            {
                string retStr = "";
                byte row = 0, col = 0;
                // Scans 5 rows by 15 columns. Each match is converted from its physical position
                // to its app position before its label is looked up, and the labels are joined
                // with a full-width semicolon.
                if (trig_key != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        for (int j = 0; j < 15; j++)
                        {
                            if ((trig_key[i] & KeyList.SCAN_VALUE_LIST[j]) == KeyList.SCAN_VALUE_LIST[j])
                            {
                                if (retStr != "")
                                    retStr += "；";
                                row = (byte)i;
                                col = (byte)j;
                                KeyList.phy_to_app_index(ref row, ref col);
                                retStr += KeyList.KEY_CHAR_LIST[row, col];
                            }
                        }
                    }
                }
                // Strings over 12 characters keep the first 12 plus "...", so a 20-character list
                // shows as 15 characters.
                if (retStr.Length > 12)
                    retStr = retStr.Substring(0, 12) + "..." ; 
                return retStr;
            }
        }

        public string CMDText
        {
            get
            {
                switch (mode)
                {
                    case key_mode_t.MOD:
                        // Type 0 names a keyboard key. Type 1 names a mouse action, trying
                        // ms_button, then ms_wheel, ms_x and ms_y, and the first nonzero one wins.
                        // Any other type gives "".
                        if (mod.type == 0)
                            return KeyList.KEY_CHAR_LIST[mod.key_row, mod.key_col];
                        else if (mod.type == 1)
                        {
                            if (mod.ms_button != 0)
                                return KeyList.MOUSE_CHAR_LIST[mod.ms_button];
                            else if (mod.ms_wheel != 0)
                                return KeyList.MOUSE_CHAR_LIST[mod.ms_wheel];
                            else if (mod.ms_x != 0)
                            {
                                // The low 16 bits are read as signed. A raw 0xFFFF is -1 and picks
                                // entry 9, while a positive value picks entry 10.
                                if ((Int16)mod.ms_x > 0)
                                    return KeyList.MOUSE_CHAR_LIST[10];
                                else
                                    return KeyList.MOUSE_CHAR_LIST[9];
                            }
                            else if (mod.ms_y != 0)
                            {
                                if ((Int16)mod.ms_y > 0)
                                    return KeyList.MOUSE_CHAR_LIST[8];
                                else
                                    return KeyList.MOUSE_CHAR_LIST[7];
                            }
                            else
                                return "";
                        }
                        return "";
                    case key_mode_t.MEDIA:
                        // The media index is 1-based, and data should be a single set bit: data 8
                        // gives column log2(8) = 3.
                        return KeyList.MEDIA_CHAR_LIST[media.index - 1, (int)Math.Log(media.data, 2)];
                    case key_mode_t.PROG:
                        string retStr = "";
                        if (prog != null)
                        {
                            // Lists only steps with status 1, up to prog.step. Type 0 names a key,
                            // and any other type names a mouse button.
                            for (int i = 0; i < prog.step; i++)
                            {
                                if (prog.status[i] == 1)
                                {
                                    if (retStr != "")
                                        retStr += "；";
                                    if (prog.type[i] == 0)
                                        retStr += KeyList.KEY_CHAR_LIST[prog.key_row[i], prog.key_col[i]];
                                    else
                                        retStr += KeyList.MOUSE_CHAR_LIST[prog.ms_button[i]];
                                }
                            }
                        }
                        if (retStr.Length > 12)
                            retStr = retStr.Substring(0, 12) + "...";
                        return retStr;
                    default:
                        // Any other mode shows a fixed label.
                        return "其他";
                }
            }
        }

        public bool IsActived
        {
            get
            {
                // Any nonzero byte counts as active, and the setter stores exactly 1 or 0.
                if (is_actived != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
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
                // trig_key must be non-null. A combo counts as used once any of its five masks has
                // a bit set.
                for (int i = 0; i < 5; i++)
                    if (trig_key[i] != 0)
                        return true;
                return false;
            }
        }

        public combo_key()
        {
            // Allocates five zero masks. mod, prog and media stay null, so such an entry does not
            // meet Clone's precondition.
            trig_key = new uint[5];
        }

        public combo_key(uint[] trig, int index, key_mode_t mode, mod_key mod, prog_key prog, media_key media)
        {
            this.index = index;
            // The caller's array is stored by reference, so later changes to it show up in this
            // combo.
            this.trig_key = trig;
            this.mode = mode;
            // Set through the property, so is_actived becomes 1 and a notification is raised.
            // is_combo stays 0.
            IsActived = true;
            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }

        /// <summary>
        /// Deep copy; mod, prog and media must be non-null.
        /// </summary>
        public combo_key Clone()
        {
            // trig_key gets its own array, and the other three parts are copied through their own
            // clone methods.
            return new combo_key()
            {
                index = this.index,
                is_actived = this.is_actived,
                is_combo = this.is_combo,
                trig_key = (uint[])this.trig_key.Clone(),
                mode = this.mode,
                mod = this.mod.clone(),
                prog = this.prog.clone(),
                media = this.media.clone()
            };
        }
    }

    /// <summary>
    /// A header followed by 32 combo entries. The constructor fills every slot and leaves uid,
    /// all_step, nullA and key_cnt at zero.
    /// </summary>
    [Serializable]
    public class combo_key_prog
    {
        public UInt32 uid;
        public UInt16 all_step;
        public Byte nullA;
        public Byte key_cnt;            /* 组合键个数，默认32 */
        public combo_key[] key;         /* default 32组合键 */

        /* 初始化 */
        public combo_key_prog()
        {
            key = new combo_key[32];
            for(int i = 0; i < 32; i++)
                key[i] = new combo_key();
        }
    }
}
