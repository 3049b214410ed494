/*
 * Holds lighting and song-list data for data binding: a 5-by-15 table of key labels, custom light
 * sequences stored as parallel per-step arrays with deep copy, a 15-by-5 grid of per-key settings,
 * a bindable row for one sequence step, and a bindable song entry. ME_CustomStep reads its label
 * from ME_list.keyStr using the row and column kept in an ME_Custom step. Song shortens its text
 * fields by the width that StrHelper measures.
 */
using System;
using System.Text;
using System.ComponentModel;

using RenraDex.Common;

namespace RenraDex.Keyboard.SK68
{
    public class ME_list
    {
        /// <summary>
        /// Key labels indexed as [row, col], 5 rows by 15 columns, built once when the class is
        /// first used; cells holding an empty string have no label.
        /// </summary>
        public static readonly string[,] keyStr = new string[,]
        {
            {
                StaticClient.GetString(50684),StaticClient.GetString(19222),StaticClient.GetString(1086),StaticClient.GetString(19228),StaticClient.GetString(4806),StaticClient.GetString(6026),StaticClient.GetString(19234),StaticClient.GetString(19240),StaticClient.GetString(19246),StaticClient.GetString(19252),StaticClient.GetString(4800),StaticClient.GetString(3516),StaticClient.GetString(19258),StaticClient.GetString(19264),StaticClient.GetString(19216)
            }, 
            {
                StaticClient.GetString(19338),StaticClient.GetString(19348),StaticClient.GetString(19354),StaticClient.GetString(19360),StaticClient.GetString(19366),StaticClient.GetString(19372),StaticClient.GetString(19378),StaticClient.GetString(19384),StaticClient.GetString(19390),StaticClient.GetString(19396),StaticClient.GetString(19402),StaticClient.GetString(19408),StaticClient.GetString(19414),StaticClient.GetString(19420),StaticClient.GetString(19158)
            }, 
            {
                StaticClient.GetString(19496),StaticClient.GetString(19508),StaticClient.GetString(19514),StaticClient.GetString(19520),StaticClient.GetString(19526),StaticClient.GetString(19532),StaticClient.GetString(19538),StaticClient.GetString(19544),StaticClient.GetString(19550),StaticClient.GetString(19556),StaticClient.GetString(19562),StaticClient.GetString(19568),"",StaticClient.GetString(19574),StaticClient.GetString(50600)
            }, 
            {
                StaticClient.GetString(19642),"",StaticClient.GetString(19660),StaticClient.GetString(19666),StaticClient.GetString(19672),StaticClient.GetString(19678),StaticClient.GetString(19684),StaticClient.GetString(19690),StaticClient.GetString(19696),StaticClient.GetString(19702),StaticClient.GetString(17728),StaticClient.GetString(19708),StaticClient.GetString(19732),StaticClient.GetString(19714),StaticClient.GetString(50616)
            }, 
            {
                StaticClient.GetString(19800),StaticClient.GetString(19816),StaticClient.GetString(19830),"","","",StaticClient.GetString(19844),"","",StaticClient.GetString(19858),StaticClient.GetString(19888),StaticClient.GetString(19872),StaticClient.GetString(19896),StaticClient.GetString(19902),StaticClient.GetString(19908)
            }
        };
    }

    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
    /// <summary>
    /// One recorded sequence kept as parallel arrays, where entry i of delay, col, row and status
    /// describes step i. Binary serialization writes these arrays but skips the two counters marked
    /// NonSerialized.
    /// </summary>
    [Serializable()]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;
        public byte isMulti;             //是否响应完成后保持当前灯光效果(True:独立;False:覆盖)
        public byte isRoll;              //是否循环播放
        public ushort step;						//步数
        public uint rollDelay;			//循环播放时，每次循环休息的毫秒数
        /// <summary>
        /// When ME_CustomStep is built with isSumDelay, these are read as cumulative times from the
        /// start, and the gap between neighbours is shown.
        /// </summary>
        public uint[] delay;				//延时（毫秒）
        public byte[] col;				//物理按键所在列
        public byte[] row;				//物理按键所在行
        public byte[] status;			//单键状态, 0按下状态,1弹起状态
        [NonSerialized()]
        public int downCnt;				//按下的按键数量
        [NonSerialized()]
        public int upCnt;				//弹起的按键数量

        /// <summary>
        /// Allocates all four step arrays at length step but leaves the step field at 0, and Clone
        /// copies arrays only when that field is above 0.
        /// </summary>
        public ME_Custom(ushort step)
        {
            this.delay = new uint[step];
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];
        }
        public ME_Custom()
        { }

        public ME_Custom Clone()
        {
            // downCnt and upCnt are not copied and start at 0 in the copy.
            ME_Custom retPack = new ME_Custom();
            retPack.isMulti = this.isMulti;
            retPack.isRoll = this.isRoll;
            retPack.rollDelay = this.rollDelay;
            retPack.step = this.step;
            // When step is 0 the copy's arrays stay null even if the source has arrays; otherwise
            // each value-type array is copied, so edits to the copy leave the source unchanged.
            if (this.step > 0)
            {
                retPack.delay = (uint[])this.delay.Clone();
                retPack.col = (byte[])this.col.Clone();
                retPack.row = (byte[])this.row.Clone();
                retPack.status = (byte[])this.status.Clone();
            }
            return retPack;
        }

    }

    [Serializable()]
    public class MixEnter
    {
        public uint allStep;			//总步数

        public byte entireMode;		//模式编号值
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;

        public ME_Key[,] key = null;

        public MixEnter()
        {
            // Fills every one of the 75 cells of the 15-by-5 grid, so no cell is null after
            // construction.
            this.key = new ME_Key[15, 5];
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                    this.key[i, j] = new ME_Key();
            }

        }

    }


    /// <summary>
    /// Bindable view of one step of an ME_Custom. It keeps a reference to the sequence, so Name and
    /// Status read the live arrays, while Interval is worked out once at construction.
    /// </summary>
    public class ME_CustomStep : INotifyPropertyChanged
    {
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.pk = pk;
            this.curstep = curstep;
            // Step is the 1-based number shown for curstep, so curstep 0 shows as 1.
            this.Step = curstep + 1;
            // With isSumDelay the interval is the difference from the previous step: delays {100,
            // 250, 400} at curstep 2 give "150", and curstep 0 gives its own "100". Without it the
            // stored value is shown as is, here "400". The subtraction is on uint, so this relies
            // on delays not decreasing.
            if (isSumDelay)
            {
                if (curstep > 0)
                    this.Interval = (pk.delay[curstep] - pk.delay[(curstep - 1)]).ToString();
                else
                    this.Interval = pk.delay[curstep].ToString();
            }
            else
                this.Interval = pk.delay[curstep].ToString();

        }

        private ME_Custom pk;
        private int curstep;

        private int _step;
        public int Step
        {
            get { return _step; }
            set { _step = value; }
        }

        public string Name
        {
            // row must be 0–4 and col 0–14 to fit keyStr; cells holding an empty string give an
            // empty name.
            get { return ME_list.keyStr[pk.row[curstep], pk.col[curstep]]; }
        }
        public string Status
        {
            get
            {
                // Only 1 maps to the first string; 0 and any other value map to the second.
                if (pk.status[curstep] == 1)
                    return StaticClient.GetString(20174);
                else
                    return StaticClient.GetString(20184);
            }
        }

        private string _interval;
        public string Interval
        {
            get { return _interval; }
            set
            {
                this._interval = value;
                // Raised on every set, even when the value is unchanged. Step, Name and Status
                // never raise it.
                this.NotifyPropertyChanged(StaticClient.GetString(20198));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged(String propertyName)
        {

            // The null check skips raising when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Display entry for one song. Constructors cut the title to 30 and the artist and album to 12
    /// width units as measured by StrHelper.StrLen, add a fixed suffix when a field is cut, and
    /// keep the first 8 characters of the duration.
    /// </summary>
    public class Song : INotifyPropertyChanged
    {
        private int _num;
        private string _title;
        private string _artist;
        private string _album;
        private string _duration;
        private int _actualIndex;
        private string _filePath;
        private bool _isPlaying;
        private bool _goToPlay;
        // 实现INotifyPropertyChanged接口
        public event PropertyChangedEventHandler PropertyChanged;

        // 创建一个OnPropertyChanged方法，将属性名称作为参数传入  
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached; being virtual, derived classes can change
            // how notifications are raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// duration needs at least 8 characters, as Substring(0, 8) throws otherwise; the second
        /// and fourth constructors need the same.
        /// </summary>
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            _actualIndex = actualIndex;
            _num = num;
            _isPlaying = false;
            // A 40-character ASCII title measures 40 > 30 and becomes its first 30 characters plus
            // the suffix. A title of 20 CJK characters also measures 40 and is cut to 15
            // characters. A null title measures 0 and is stored as null.
            if (StrHelper.StrLen(title) > 30)
                _title = StrHelper.LeftStr(title, 30) + StaticClient.GetString(20218);
            else
                _title = title;
            if (StrHelper.StrLen(artist) > 12)
                _artist = StrHelper.LeftStr(artist, 12) + StaticClient.GetString(20218);
            else
                _artist = artist;
            if (StrHelper.StrLen(album) > 12)
                _album = StrHelper.LeftStr(album, 12) + StaticClient.GetString(20218);
            else
                _album = album;
            _duration = duration.Substring(0, 8);
            _filePath = filePath;
        }

        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            _num = num;
            _isPlaying = isPlaying;
            if (StrHelper.StrLen(title) > 30)
                _title = StrHelper.LeftStr(title, 30) + StaticClient.GetString(20218);
            else
                _title = title;
            if (StrHelper.StrLen(artist) > 12)
                _artist = StrHelper.LeftStr(artist, 12) + StaticClient.GetString(20218);
            else
                _artist = artist;
            if (StrHelper.StrLen(album) > 12)
                _album = StrHelper.LeftStr(album, 12) + StaticClient.GetString(20218);
            else
                _album = album;
            _duration = duration.Substring(0, 8);
            _filePath = filePath;
        }

        /// <summary>
        /// Leaves the number and actual index at 0. Unlike the other constructors, it keeps a
        /// duration of 8 characters or fewer unchanged.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (StrHelper.StrLen(title) > 30)
                _title = StrHelper.LeftStr(title, 30) + StaticClient.GetString(20218);
            else
                _title = title;
            if (StrHelper.StrLen(artist) > 12)
                _artist = StrHelper.LeftStr(artist, 12) + StaticClient.GetString(20218);
            else
                _artist = artist;
            if (StrHelper.StrLen(album) > 12)
                _album = StrHelper.LeftStr(album, 12) + StaticClient.GetString(20218);
            else
                _album = album;
            if (duration.Length > 8)
                _duration = duration.Substring(0, 8);
            else
                _duration = duration;
            _filePath = filePath;
            _isPlaying = false;
        }

        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            _isPlaying = false;
            if (StrHelper.StrLen(title) > 30)
                _title = StrHelper.LeftStr(title, 30) + StaticClient.GetString(20218);
            else
                _title = title;
            if (StrHelper.StrLen(artist) > 12)
                _artist = StrHelper.LeftStr(artist, 12) + StaticClient.GetString(20218);
            else
                _artist = artist;
            if (StrHelper.StrLen(album) > 12)
                _album = StrHelper.LeftStr(album, 12) + StaticClient.GetString(20218);
            else
                _album = album;
            _duration = duration.Substring(0, 8);
            _filePath = filePath;
            _actualIndex = actualIndex;
        }

        public int ActualIndex
        {
            get
            {
                return _actualIndex;
            }
            set
            {
                _actualIndex = value;
            }
        }

        public int Num
        {
            get
            {
                return _num;
            }
            set
            {
                _num = value;
                // Only Num and IsPlaying raise PropertyChanged; the other setters store the value
                // silently, so bound views do not refresh after them.
                OnPropertyChanged(StaticClient.GetString(19276));
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string Artist
        {
            get
            {
                return _artist;
            }
            set
            {
                _artist = value;
            }
        }

        public string Album
        {
            get
            {
                return _album;
            }
            set
            {
                _album = value;
            }
        }

        public string Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
            }
        }

        /// <summary>
        /// Raised only from the GoToPlay setter.
        /// </summary>
        public event EventHandler PlayChanged;
        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            set
            {
                _isPlaying = value;
                OnPropertyChanged(StaticClient.GetString(18806));
            }
        }

        public bool GoToPlay
        {
            get
            {
                return _goToPlay;
            }
            set
            {
                _goToPlay = value;
                // Setting false only stores the value; setting true raises PlayChanged every time,
                // even if it was already true, as long as a handler is attached.
                if (PlayChanged != null)
                {
                    if (value == true)
                        PlayChanged(this, new EventArgs());
                }
            }
        }

        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }
    }
}
