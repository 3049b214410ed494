/*
 * Holds one combo-key binding and exposes bindable display properties for it. A trigger is stored
 * as six 32-bit scan words, and TrigText decodes their bits into key names. The mode field picks
 * which of mod, prog or media CMDText reads to describe the action. Index and IsActived raise
 * PropertyChanged when set, while TrigText and CMDText are recomputed on every read and raise
 * nothing. Clone gives a deep copy, so edits to a copy do not reach the original's arrays or
 * sub-objects.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.U87 {
    [System.Serializable]
    public class ComboKey {
        public int index;
        /// <summary>
        /// Byte form of IsActived: any nonzero value means active.
        /// </summary>
        public byte is_actived;
        public byte isComboMode;
        /// <summary>
        /// Six scan words indexed by physical row; each bit mask from KeyList.ScanValueList selects
        /// one key within a row.
        /// </summary>
        public uint[] trig_key;

        public KEY_MODE mode;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;

        /// <summary>
        /// Only the trigger array is allocated; mod, prog and media stay null and the key starts
        /// inactive.
        /// </summary>
        public ComboKey() {
            trig_key = new uint[6];
        }
        /// <summary>
        /// Stores trig by reference, so later changes to the caller's array show up here. TrigText
        /// and IsUsed read indices 0 to 5, so the array needs at least six entries. isComboMode is
        /// left at 0.
        /// </summary>
        public ComboKey(uint[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media) {
            this.index = index;
            this.trig_key = trig;
            this.mode = mode;
            // Goes through the property, so is_actived becomes 1 and PropertyChanged is raised.
            this.IsActived = true;

            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }

        /// <summary>
        /// Deep copy of the arrays and of mod, prog and media; any of those three that is null stays
        /// null in the copy.
        /// </summary>
        public ComboKey Clone() {
            return new ComboKey() {
                index = index,
                is_actived = is_actived,
                isComboMode = isComboMode,
                trig_key = (uint[])trig_key.Clone(),
                mode = mode,
                mod = mod == null ? null : mod.Clone(),
                prog = prog == null ? null : prog.Clone(),
                media = media == null ? null : media.Clone()
            };
        }




        #region Binding
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        //模板button邊上的number
        public int Index {
            get { return this.index; }
            set {
                index = value;
                OnPropertyChanged("Index");
            }
        }

        //Trigger key text
        public string TrigText {
            get {
                string text = "";
                byte row = 0, col = 0;

                if(trig_key!=null) {
                    // Tests every mask of each of the six words; a key matches only when all bits
                    // of its mask are set. The physical row and column are mapped to
                    // KeyList.keyStr's indexing before the name lookup.
                    for(int i=0;i<6;++i) {
                        for(int j=0;j<17;++j) {

                            if((trig_key[i]&KeyList.ScanValueList[j])==KeyList.ScanValueList[j]) {
                                if(text!="")
                                    text+=", ";

                                row=(byte)i;
                                col=(byte)j;
                                KeyList.PhyToAppIndex(ref row,ref col);
                                text+=KeyList.keyStr[row,col];
                            }
                        }
                    }

                }

                // Caps the label length: a 15-character text becomes its first 12 characters plus
                // "...", while 12 or fewer are returned unchanged.
                if(text.Length>12)
                    text=text.Substring(0,12)+"...";

                return text;
            }
        }
        //COM Mode - Command text
        public string CMDText {
            get {
                switch(mode) {
                    case KEY_MODE.MOD:
                        // type 0 names a keyboard key and type 1 a mouse action; any other type
                        // gives an empty string.
                        if(mod.type==0) {
                            return KeyList.keyStr[mod.keyRow,mod.keyCol];
                        }
                        else if(mod.type==1) {
                            // Only the first nonzero field counts, checked in the order button,
                            // wheel, X, Y; if all are zero the result is empty.
                            if(mod.mouseButton!=0) {
                                return KeyList.mouseStr[mod.mouseButton];
                            }
                            else if(mod.mouseWheel!=0) {
                                return KeyList.mouseStr[mod.mouseWheel];
                            }
                            else if(mod.mouseX!=0) {
                                // The raw value is read as a signed 16-bit number, so its sign
                                // picks between two mouseStr entries.
                                if((short)mod.mouseX>0)
                                    return KeyList.mouseStr[10];
                                else
                                    return KeyList.mouseStr[9];
                            }
                            else if(mod.mouseY!=0) {
                                if((short)mod.mouseY>0)
                                    return KeyList.mouseStr[8];
                                else
                                    return KeyList.mouseStr[7];
                            }
                            return "";
                        }
                        else
                            return "";
                    case KEY_MODE.MEDIA:
                        // media.index is 1-based. The column is the base-2 logarithm of data,
                        // truncated by the int cast, so a single-bit data value selects that bit's
                        // position.
                        return KeyList.mediaStr[media.index-1,(int)System.Math.Log(media.data,2)];
                    case KEY_MODE.PROG:
                        string text="";
                        if(prog!=null) {
                            for(int i=0;i<prog.step;++i) {
                                // Only key-down steps are listed, so a press and its release
                                // appear as one name; a null prog yields an empty string.
                                if(prog.status[i]==1) { //Down
                                    if(text!="")
                                        text+=", ";

                                    if(prog.type[i]==0) { //Key
                                        text+=KeyList.keyStr[prog.keyRow[i],prog.keyCol[i]];
                                    }
                                    else { //Mouse
                                        text+=KeyList.mouseStr[prog.mouseButton[i]];
                                    }
                                }
                            }
                        }
                        if(text.Length>12)
                            text=text.Substring(0,12)+"...";
                        return text;
                    default:
                        return "N/A";
                }
            }
        }

        //Key is actived or not
        public bool IsActived {
            get {
                if(is_actived!=0)
                    return true;
                return false;
            }
            set {
                if(value)
                    this.is_actived=1;
                else
                    this.is_actived=0;
                OnPropertyChanged("IsActived");
            }
        }

        /// <summary>
        /// True once any of the six trigger words has a bit set; an all-zero trigger counts as
        /// unused.
        /// </summary>
        public bool IsUsed {
            get {
                for(int i=0;i<6;++i) {
                    if(this.trig_key[i]!=0)
                        return true;
                }
                return false;
            }
        }
        #endregion
    }
}
