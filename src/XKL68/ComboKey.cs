/*
 * Models one combination-key entry and its display text; ComboKeyProg holds a fixed set of 32
 * entries. An entry stores five trigger bit words, one per physical row, plus an activation byte,
 * a mode and three payloads, and CMDText reads whichever payload the mode selects. TrigText and
 * CMDText turn the bits and payloads into names through KeyList lookups, joined by "+" and cut to
 * 12 characters. Clone copies the trigger array, so a copy can be edited without touching the
 * source.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.XKL68//static 复合键驱动程序
{
    [Serializable]
    public class ComboKey//组合键
    {
        public int index;//本组idx
        public byte is_actived;//是否被激活
        public byte isComboMode;//1:组合模式 0:单按模式
        /// <summary>
        /// Five words indexed by physical row: when the bits of KeyList.ScanValueList[j] are set in
        /// word i, the key at row i, column j is part of the trigger.
        /// </summary>
        public uint[] trig_key;//触发键
        public KEY_MODE mode;//触发后执行内容

        public ModKey mod;//执行功能键
        public ProgKey prog;//执行宏
        public MediaKey media;//执行多媒体键

        public ComboKey()
        {
            // A fresh entry has all five words at zero, so IsUsed is false and TrigText is empty;
            // mode, mod, prog and media keep default values.
            trig_key = new uint[5];
        }
        //实例参数build
        public ComboKey(uint[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)
        {
            // The trig array is stored as given, not copied, so later changes by the caller show
            // up in this entry.
            this.index = index;
            this.trig_key = trig;
            this.mode = mode;
            // Sets is_actived to 1 through the property; isComboMode stays 0.
            IsActived = true;

            this.mod = mod;
            this.prog = prog;
            this.media = media;
        }
        //克隆方法
        public ComboKey Clone()
        {
            // A null mod, prog or media, as in a fresh entry, stays null in the copy.
            return new ComboKey
            {
                index = this.index,
                is_actived = this.is_actived,
                isComboMode = this.isComboMode,
                trig_key = (uint[])trig_key.Clone(),
                mode = this.mode,
                mod = this.mod == null ? null : this.mod.Clone(),
                prog = this.prog == null ? null : this.prog.Clone(),
                media = this.media == null ? null : this.media.Clone(),
            };
        }
        public event PropertyChangedEventHandler PropertyChanged;//提供绑定接口

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region 界面

        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                OnPropertyChanged(@"Index");
            }
        }

        public string TrigText
        {
            get
            {
                string ret = "";
                byte row = 0;
                byte col = 0;
                if (trig_key != null)
                    for (int i = 0; i < 5; i++)
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            // A column counts only if every bit of its scan value is set in that
                            // row's word.
                            if ((trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                            {
                                if (ret != "")
                                    ret += @"+";
                                row = (byte)i;
                                col = (byte)j;
                                // Converts the physical row and column in place to the indexes
                                // keyStr uses before the lookup.
                                KeyList.PhyToAppIndex(ref row, ref col);
                                ret += KeyList.keyStr[row, col];
                            }
                        }
                    }
                // Keeps the first 12 characters and appends "..", so "A+B+C+D+E+F+G" (13
                // characters) becomes "A+B+C+D+E+F+..".
                if (ret.Length > 12)
                    ret = ret.Substring(0, 12) + @"..";
                return ret;
            }
        }

        public string CMDText
        {
            get
            {
                switch (mode)
                {
                    case KEY_MODE.MOD:
                        // For keyboard type, the payload's row and column index keyStr directly;
                        // for mouse type, the first nonzero field among button, wheel, X and Y
                        // wins, in that order.
                        if (mod.type == 0)//键盘
                            return KeyList.keyStr[mod.keyRow, mod.keyCol];
                        else if (mod.type == 1)//鼠标
                        {
                            if (mod.mouseButton != 0)
                                return KeyList.mouseStr[mod.mouseButton];
                            if (mod.mouseWheel != 0)
                                return KeyList.mouseStr[mod.mouseWheel];
                            // The cast reads the value as signed 16-bit, so a value like 0xFFFF
                            // counts as -1 and picks index 9, while a positive value picks 10; Y
                            // uses 8 and 7 the same way.
                            if (mod.mouseX != 0)
                                return KeyList.mouseStr[(short)mod.mouseX > 0 ? 10 : 9];
                            if (mod.mouseY != 0)
                                return KeyList.mouseStr[(short)mod.mouseY > 0 ? 8 : 7];
                            return "";
                        }
                        else
                            return "";
                    case KEY_MODE.MEDIA:
                        // The row is media.index minus one and the column is the base-2 log of
                        // data truncated to int, so index 1 with data 8 selects [0, 3].
                        return KeyList.mediaStr[media.index - 1, (int)Math.Log(media.data, 2)];
                    case KEY_MODE.PROG:
                        string ret = "";
                        if (prog != null)
                            for (int i = 0; i < prog.step; i++)
                            {
                                // Only steps with status 1 among the first prog.step entries are
                                // listed; type 0 gives a key name and any other type gives a mouse
                                // button name.
                                if (prog.status[i] == 1)
                                {
                                    if (ret != "")
                                        ret += @"+";
                                    if (prog.type[i] == 0)
                                        ret += KeyList.keyStr[prog.keyRow[i], prog.keyCol[i]];
                                    else
                                        ret += KeyList.mouseStr[prog.mouseButton[i]];
                                }
                            }
                        if (ret.Length > 12)
                            ret = ret.Substring(0, 12) + @"..";
                        return ret;
                    default:
                        return @"---";
                }
            }
        }

        /// <summary>
        /// Any nonzero byte reads as active; the setter stores only 1 or 0 and raises the change
        /// even when the value is unchanged.
        /// </summary>
        public bool IsActived
        {
            get
            {
                if (is_actived != 0)
                    return true;
                return false;
            }
            set
            {
                if (value)
                    is_actived = 1;
                else
                    is_actived = 0;
                OnPropertyChanged("IsActived");
            }
        }

        public bool IsUsed//有触发键则被认为正在使用，防止删除触发键仍激活
        {
            get
            {
                // A fresh entry returns false; any nonzero word among the five makes it true.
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

    [Serializable]
    public class ComboKeyProg
    {
        public uint uid;
        public ushort allStep;//宏总长度
        public byte nullA;
        public byte key_cnt;
        public ComboKey[] key;
        public ComboKeyProg()
        {
            // Each of the 32 slots starts with an empty entry, so no slot is null right after
            // construction.
            key = new ComboKey[32];
            for (int i = 0; i < 32; i++)
            {
                key[i] = new ComboKey();
            }
        }
    }
}
