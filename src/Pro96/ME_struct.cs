/*
 * Defines the in-memory shapes of the keyboard's recorded key sequences and lighting settings,
 * plus bindable wrappers for list views. ME_Custom keeps one recorded sequence as four parallel
 * arrays indexed by step. ME_CustomStep reads one of those steps and turns its row and column into
 * a label through ME_list.keyStr. MixEnter holds the whole-keyboard mode and colour together with
 * an 18 by 6 grid of ME_Key entries. Song is a separate bindable list entry whose constructors
 * shorten long text with the width helpers in Util.WStr.Util.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.Pro96
{
    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;
        public byte isMulti;        //是否按多个按键
        public byte isRoll;         //是否循环回放
        public ushort step;         //按键步数
        public uint rollDelay;      //回放时的延时
        /// <summary>
        /// delay, col, row and status are parallel arrays in which index i describes step i, so all
        /// four must have the same length.
        /// </summary>
        public uint[] delay;        //按键后的延时
        public byte[] col;          //按键的列
        public byte[] row;          //按键的行
        public byte[] status;       //按键的状态

        /// <summary>
        /// Neither constructor sets downCnt or upCnt and Clone does not copy them, so a clone
        /// starts with both at zero.
        /// </summary>
        public int downCnt;         //记录具体下了多少个键
        public int upCnt;           //记录具体抬起了多少个键

        /// <summary>
        /// Sizes the four arrays to step but leaves the step field at zero. Because Clone copies
        /// the arrays only when step is above zero, step must be set to match before cloning.
        /// </summary>
        public ME_Custom(ushort step)
        {
            delay = new uint[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }
        public ME_Custom() { }

        /// <summary>
        /// Copies the settings and makes new arrays with the same values, so editing the clone's
        /// arrays leaves this object unchanged. When step is 0 the clone's arrays stay null even if
        /// this object has arrays.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom temp = new ME_Custom();
            temp.isMulti = this.isMulti;
            temp.isRoll = this.isRoll;
            temp.rollDelay = this.rollDelay;
            temp.step = this.step;
            if (this.step > 0)
            {
                temp.delay = (uint[])this.delay.Clone();
                temp.col = (byte[])this.col.Clone();
                temp.row = (byte[])this.row.Clone();
                temp.status = (byte[])this.status.Clone();
            }
            return temp;
        }
    }
    /// <summary>
    /// 混合写入
    /// </summary>
    [Serializable]
    public class MixEnter
    {
        public uint allStep;        //总步骤数
        public byte entireMode;     //整体模式
        public byte entireCustomRGB;  //全局RGB自定义
        public byte entireR, entireG, entireB;  //整体RGB值
        public ME_Key[,] key;       //每个按键的状态和自定义

        public MixEnter()
        {
            // Every cell of the grid gets its own ME_Key, so key[r, c] is never null after
            // construction. The first index runs to 18 and the second to 6, the reverse of
            // keyStr's shape.
            key = new ME_Key[18, 6];
            for (int r = 0; r < 18; r++)
            {
                for (int c = 0; c < 6; c++)
                {
                    key[r, c] = new ME_Key();
                }
            }
        }
    }

    /// <summary>
    /// 用于绑定的键盘最终键形状自定义数据结构
    /// </summary>
    public class ME_CustomStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// A reference to the shared ME_Custom, not a copy, so Name and Status read its arrays
        /// every time they are asked.
        /// </summary>
        private ME_Custom custom;
        private int curStep = 0;

        private int _Step;
        private string _Interval;

        /// <summary>
        /// Step shows curstep counted from 1. When isSumDelay is true the delays are cumulative and
        /// Interval is the gap to the previous step: with delay {100, 250, 400}, curstep 2 gives
        /// 150 and curstep 0 gives 100. Otherwise the stored delay is shown as is. In the
        /// cumulative case the uint difference requires delay[curstep] to be at least delay[curstep
        /// - 1].
        /// </summary>
        public ME_CustomStep(ME_Custom c, int curstep, bool isSumDelay)
        {
            custom = c;
            curStep = curstep;
            Step = (curStep + 1);
            if (isSumDelay)
            {
                if (curstep > 0)
                {
                    Interval = (c.delay[curstep] - c.delay[curstep - 1]).ToString();
                }
                else
                {
                    Interval = (c.delay[curstep]).ToString();
                }
            }
            else
            {
                Interval = c.delay[curstep].ToString();
            }

        }

        public int Step
        {
            get { return _Step; }
            // Setting Step raises no PropertyChanged, so a bound view does not refresh when it
            // changes.
            set { _Step = value; }
        }

        public string Name
        {
            get
            {
                // row must be 0 to 5 and col 0 to 17 to fall inside keyStr; other values throw
                // IndexOutOfRangeException.
                return ME_list.keyStr[(int)(custom.row[curStep]), (int)(custom.col[curStep])];
            }
        }

        public string Status
        {
            get
            {
                // Only ME_Key_Status.Down maps to the first label; every other status value yields
                // the second.
                if (custom.status[curStep] == (byte)(ME_Key_Status.Down))
                {
                    return "按下";
                }
                return "抬起";
            }
        }

        public string Interval
        {
            get
            {
                return _Interval;
            }
            set
            {
                // Interval is the only property of this class that notifies, so only edits made
                // through it reach bound views.
                _Interval = value;
                NotifyPropertyChanged("Interval");
            }
        }
    }


    public  class Song: INotifyPropertyChanged
    {
        
        /// 值已经改变绑定的显示值也发生改变
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Only the Num and IsPlaying setters call this; the other setters change their fields
        /// without notifying.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// A title wider than 30, or an artist or album wider than 12, as measured by
        /// ChineseLength, is cut to that width and gets "..." appended. For example, 20 characters
        /// with code units of 256 or above measure 40 and become the first 15 characters plus
        /// "...". duration must have at least 8 characters, since only its first 8 are kept.
        /// </summary>
        public Song(int actualIndex,int num, string title, string artist, string album, string duration,string filePath)
        {
            _ActualIndex = actualIndex;
            _Num = num;
            _IsPlaying = false;
            if (Util.WStr.Util.ChineseLength(title)>30)
            {
                _Title = Util.WStr.Util.SubString(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }
            if (Util.WStr.Util.ChineseLength(artist) > 12)
            {
                _Artist = Util.WStr.Util.SubString(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }
            if (Util.WStr.Util.ChineseLength(album) > 12)
            {
                _Album = Util.WStr.Util.SubString(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }
            _Duration = duration.Substring(0, 8);
            _FilePath = filePath;
        }

        /// <summary>
        /// Applies the same shortening as the first constructor, but takes the playing flag from
        /// the caller and leaves ActualIndex at 0.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            _Num = num;
            _IsPlaying = isPlaying;
            if (Util.WStr.Util.ChineseLength(title) > 30)
            {
                _Title = Util.WStr.Util.SubString(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }
            if (Util.WStr.Util.ChineseLength(artist) > 12)
            {
                _Artist = Util.WStr.Util.SubString(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }
            if (Util.WStr.Util.ChineseLength(album) > 12)
            {
                _Album = Util.WStr.Util.SubString(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }
            _Duration = duration.Substring(0, 8);
            _FilePath = filePath;
        }
        /// <summary>
        /// Unlike the other constructors, this one accepts a duration shorter than 8 characters and
        /// leaves Duration null in that case; ActualIndex and Num stay 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (Util.WStr.Util.ChineseLength(title) > 30)
            {
                _Title = Util.WStr.Util.SubString(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }
            if (Util.WStr.Util.ChineseLength(artist) > 12)
            {
                _Artist = Util.WStr.Util.SubString(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }
            if (Util.WStr.Util.ChineseLength(album) > 12)
            {
                _Album = Util.WStr.Util.SubString(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }
            if(duration.Length >=8)
                _Duration = duration.Substring(0, 8);
            _FilePath = filePath;
            _IsPlaying = false;
        }

        /// <summary>
        /// Follows the same rules as the first constructor, except that Num stays 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath,int actualIndex)
        {
            _IsPlaying = false;
            if (Util.WStr.Util.ChineseLength(title) > 30)
            {
                _Title = Util.WStr.Util.SubString(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }
            if (Util.WStr.Util.ChineseLength(artist) > 12)
            {
                _Artist = Util.WStr.Util.SubString(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }
            if (Util.WStr.Util.ChineseLength(album) > 12)
            {
                _Album = Util.WStr.Util.SubString(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }
            _Duration = duration.Substring(0, 8);
            _FilePath = filePath;
            _ActualIndex = actualIndex;
        }


        private int _ActualIndex = 0;
        private int _Num =0;
        private string _Title;
        private string _Artist;
        private string _Album;
        private string _Duration;
        private String _FilePath;

        private bool _IsPlaying;
        public event EventHandler PlayChanged;
        private bool bGoToPlay;
        
        public int ActualIndex
        {
            get { return _ActualIndex; }
            set
            {
                 _ActualIndex = value;
                
            }
        }
        
        public int Num
        {
            get { return _Num; }
            set
            {
                _Num = value;
                OnPropertyChanged("Num");
            }
        }
        
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
            }
        }

        
        public string Artist
        {
            get { return _Artist; }
            set
            {   
                _Artist = value;
            }
        }
        
        public string Album
        {
            get { return _Album; }
            set
            {
                _Album = value;
            }
        }
        
        public string Duration
        {
            get { return _Duration; }
            set
            {
                _Duration = value;
            }
        }

        public bool IsPlaying
        {
            get { return _IsPlaying; }
            set
            {
                _IsPlaying = value;
                
                // Raised on every set, even when the value does not change.
                OnPropertyChanged("IsPlaying");              
            }
        }

        public bool GoToPlay
        {
            get { return bGoToPlay; }
            set
            {
                bGoToPlay = value;
                // PlayChanged is raised only when GoToPlay is set to true and there are
                // subscribers. Setting it to false just stores the flag, and setting true again
                // raises the event again.
                if (PlayChanged != null)
                {
                    if(value == true)
                      PlayChanged.Invoke(this, new EventArgs());
                }
            }
        }


        public string FilePath
        {
            get { return _FilePath; }
            set
            {
                _FilePath = value;
            }
        }



    }






}
