/*
 * Describes a keyboard combo binding: five 32-bit trigger bitmasks, an on/off flag, and one action
 * chosen by mode from a modifier, program or media payload. Bindable properties turn the raw
 * fields into display text through the KeyList tables. Clone gives a deep copy for editing.
 * ComboKeyProg groups 32 such bindings, with an object already in every slot.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.MixSe64
{
    [Serializable]
    public class ComboKey : INotifyPropertyChanged
    {
        public int index;//这个值跟客户端不一样，客户端是倒叙的

        /// <summary>
        /// Stored as a byte; IsActived reads any nonzero value as true and writes only 0 or 1.
        /// </summary>
        public byte is_actived;

        /// <summary>
        /// One bitmask per trigger row; TrigText and IsUsed read entries 0 through 4, so the array
        /// needs at least five elements.
        /// </summary>
        public UInt32[] trig_key;

        /// <summary>
        /// Selects which payload CMDText reads; only the field that matches the mode is used for
        /// display.
        /// </summary>
        public KEY_MODE mode;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        /// <summary>
        /// Starts with five zeroed triggers, so IsUsed and IsActived are both false and every
        /// payload is null.
        /// </summary>
        public ComboKey() {
            trig_key = new UInt32[5];
        }

        /// <summary>
        /// Keeps the caller's trig array itself rather than a copy, so later edits to that array
        /// show through; the binding is marked active through IsActived.
        /// </summary>
        public ComboKey(UInt32[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
        {
            this.index = index;
            trig_key = trig;
            this.mode = mode;
            IsActived = true;
            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }

        /// <summary>
        /// Payload objects are copied through their own Clone methods instead of being shared with
        /// the source.
        /// </summary>
        public ComboKey Clone()
        {
            ComboKey ck= new ComboKey();
            ck.index = index;
            ck.is_actived = is_actived;

            // Arrays are cloned so editing the copy's triggers never changes the source; a null mod,
            // prog or media stays null.
            ck.trig_key = (UInt32[])this.trig_key.Clone();
            ck.mode = mode;
            ck.mod = mod == null ? null : mod.Clone();
            ck.prog = prog == null ? null : prog.Clone();
            ck.media = media == null ? null : media.Clone();

            return ck;
        }
        #region 绑定用

        //---------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the event field is null and nothing is raised.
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
                OnPropertyChanged("Index");
            }
        }
        /// <summary>
        /// Builds a '+'-joined label of every trigger key: each of the five words is tested against
        /// 14 column masks, and a match needs all of a mask's bits set. Row and column then go
        /// through PhyToAppIndex before the keyStr lookup. A null trig_key gives an empty string,
        /// and a label over 12 characters keeps its first 12 plus '..', so 15 characters become 12
        /// and '..'.
        /// </summary>
        public string TrigText
        {
            get
            {
                String ret = "";
                byte row = 0, col = 0;
                if (trig_key != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        for (int j = 0; j < 14; j++)
                        {
                            if ((trig_key[i] & (KeyList.ScanValueList[j])) == (KeyList.ScanValueList[j]))
                            {
                                if (ret != "") ret += "+";

                                // Reset from the loop indices each time because PhyToAppIndex
                                // rewrote the previous pair in place.
                                row = (byte)i;
                                col = (byte)j;
                                KeyList.PhyToAppIndex(ref row, ref col);

                                
                                ret += KeyList.keyStr[row, col];
                            }
                        }
                    }
                }

                if (ret.Length > 12)
                    ret = ret.Substring(0, 12) + "..";

                return ret;
            }
        }
        /// <summary>
        /// Describes the bound action for the current mode. For MOD, a key shows its keyStr label.
        /// A mouse action shows the first nonzero field in the order button, wheel, X, Y, and the
        /// Int16 casts give the movement's sign. Any other type, or an all-zero mouse, shows an
        /// empty string.
        /// </summary>
        public string CMDText
        {
            get
            {
                switch (mode)
                {
                    case KEY_MODE.MOD:
                        if (mod.type == (byte)KEY_TYPE.KEY)
                        {
                            return KeyList.keyStr[mod.keyRow, mod.keyCol];
                           
                        }
                        else if (mod.type == (byte)KEY_TYPE.MOUSE)
                        {
                            //取第一个不为0的
                            if (mod.mouseButton != 0)
                            {
                                return KeyList.mouseStr[mod.mouseButton];
                            }
                            else if (mod.mouseWheel != 0)
                            {
                                return KeyList.mouseStr[mod.mouseWheel];
                            }
                            else if ((Int16)mod.mouseX != 0)
                            {
                                if ((Int16)mod.mouseX > 0)
                                {
                                    return KeyList.mouseStr[10];//鼠标X右移
                                }
                                else
                                {
                                    return KeyList.mouseStr[9];//鼠标X左移
                                }
                            }
                            else if ((Int16)mod.mouseY != 0)
                            {
                                if ((Int16)mod.mouseY > 0)
                                {
                                    return KeyList.mouseStr[8];//鼠标Y前移                                
                                }
                                else
                                {
                                    return KeyList.mouseStr[7];//鼠标Y后移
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
                        // Row is media.index minus one and column is the base-2 log of data,
                        // truncated: index 1 with data 8 reads row 0, column 3, while data 6 gives
                        // about 2.58 and truncates to column 2.
                        return KeyList.mediaStr[media.index - 1, (Int32)Math.Log(media.data, 2)];
                    case KEY_MODE.PROG:
                        String ret = "";
                        if (prog != null)
                        {
                            // Only DOWN steps are listed; UP steps add nothing. Any non-KEY type
                            // is read as a mouse button, and the same 12-character cut as TrigText
                            // applies.
                            for (int i = 0; i < prog.step; i++)
                            {
                                if (prog.status[i] == (byte)KEY_DEV_ACT.DOWN)
                                {
                                    if (ret != "") ret += "+";

                                    if (prog.type[i] == (byte)KEY_TYPE.KEY)
                                    {
                                        ret += KeyList.keyStr[prog.keyRow[i], prog.keyCol[i]];
                                    }
                                    else
                                    {
                                        ret += KeyList.mouseStr[prog.mouseButton[i]];
                                    }
                                }
                            }
                        }

                        if (ret.Length > 12)
                            ret = ret.Substring(0, 12) + "..";

                        return ret;
                    default:
                        return "无";
                }
            }
        }
        public bool IsActived
        {
            get { return is_actived==0 ? false:true; }
            set
            {
                is_actived = (byte)(value ? 1 : 0);
                // Raised under the property's own name: bindings and cbk_changed listen by name.
                OnPropertyChanged("IsActived");
            }
        }
        /// <summary>
        /// True when any of the five trigger words has a bit set; an all-zero binding counts as
        /// unused.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                for (int i = 0; i < 5; i++)
                {
                    if (trig_key[i] != 0)
                        return true;
                }
                return false;
            }
        }
        #endregion
    }
    /// <summary>
    /// Holds 32 binding slots, each filled by the constructor with an empty ComboKey, so indexing
    /// any slot finds an object.
    /// </summary>
    [Serializable]
    public class ComboKeyProg
    {
        public UInt32 uid;
        public UInt16 allStep;
        public byte nullA;
        public byte key_cnt;
        public ComboKey[] key = new ComboKey[32];

        public ComboKeyProg()
        {
            for (int i = 0; i < 32; i++)
            {
                key[i] = new ComboKey();
            }
        }
    }
}
