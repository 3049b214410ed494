/*
 * Holds the data for MixEnter key programming and for playlist songs. MixEnter keeps global mode
 * and color settings plus a grid of ME_Key cells, and each cell can carry an ME_Custom recording
 * of parallel per-step arrays. ME_CustomStep exposes one step of such a recording for binding and
 * looks up its key label in ME_list.keyStr by the step's row and column. Song stores display-ready
 * track fields, shortening long text with StringHelper's width functions.
 */
using System;
using RenraDex.Common;


namespace RenraDex.Keyboard.SK98
{
	/// <summary>
	/// Maps a [row, column] pair, 6 rows by 18 columns, to a key label, with empty strings at
	/// positions that have no label; ME_CustomStep.Name indexes it with a step's row and col.
	/// </summary>
	public class ME_list
	{
		public ME_list()
		{
		
		}

		/// <summary>
		/// [行][列]
		/// </summary>
		public static readonly string[,] keyStr = new string[,] 
		{
      {"`","","0","1","2","3","4","5","6", "7","8","9","A","B","C","D","E","F"},
      {"a","b","c","d","e","f","g","h","i","j","k","l","m","n","Num","p","q",""},
      {"r","s","t","u","v","w","x","y","z","0#","1#","2#","3#","4#","5#","6#","7#",""}, 
      {"8#","9#","Insert","delete","LeftCommand","LeftOption","space_1","space_2","space_3","space_4","space_5","space_6","space_7","space_8","RightOption","RightCommand","",""},
      {"↑","esc","F1","F2","F3","F4","F5","F6","F7","F8","F9","F10","F11","F12","Esc","↓","",""},
      {"F13","F14","F15","F16","F17","F18","F19","F20","F21","","F22","","","←","PageUp","→","PageDown",""}
		};
	}

    /// <summary>
    /// Per-key color override: a flag byte and the RGB components it goes with.
    /// </summary>
    public class ME_Normal
    {
        /// <summary>
        /// 特殊按键自定义RGB
        /// </summary>
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;

        public ME_Normal()
        {

        }
    }

	/// <summary>
	/// One recorded key sequence kept as parallel arrays, where index n of delay, col, row and
	/// status together describe step n, and step holds how many steps are in use.
	/// </summary>
	[Serializable]
	public class ME_Custom
	{
		public const int MAX_STEP = 800;			//单键最大组合数
		public byte isMulti;
		public byte isRoll;							//换行
		public ushort step;							//当前编程数
		public uint rollDelay;						//换行设置延时
		/// <summary>
		/// Per-step time, which ME_CustomStep reads either as cumulative from the start or as each
		/// step's own interval, depending on its isSumDelay argument.
		/// </summary>
		public uint[] delay;
		public byte[] col;
		public byte[] row;
		/// <summary>
		/// Press state per step; ME_CustomStep shows 1 as Down and any other value as Up.
		/// </summary>
		public byte[] status;
		public int downCnt;
		public int upCnt;

		/// <summary>
		/// Allocates all four arrays with length step, zero-filled; the step field itself is not
		/// set here and stays 0 until the caller assigns it.
		/// </summary>
		public ME_Custom(ushort step)
		{
			delay  = new uint[step];
			col    = new byte[step];
			row    = new byte[step];
			status = new byte[step];
		}

		/// <summary>
		/// Leaves every array null; Clone builds its copy through this constructor.
		/// </summary>
		public ME_Custom()
		{

		}

		/// <summary>
		/// Copies the settings and, when step is above 0, gives the copy its own arrays so that
		/// edits to it do not reach this object. With step 0 the copy's arrays stay null. downCnt
		/// and upCnt are not copied and start at 0.
		/// </summary>
		public ME_Custom Clone()
		{
            ME_Custom tmp = new ME_Custom();
			tmp.isMulti   = isMulti;
			tmp.isRoll    = isRoll;
			tmp.rollDelay = rollDelay;
			tmp.step      = step;

			if (step > 0)
			{
				tmp.delay  = (uint[])delay.Clone();
				tmp.col    = (byte[])col.Clone();
				tmp.row    = (byte[])row.Clone();
				tmp.status = (byte[])status.Clone();
			}
            
            return tmp;
		}
	}

    /// <summary>
    /// One MixEnter cell, the class form of ME_KeyStruct.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        /// <summary>
        /// Null until something assigns a recording; MixEnter's constructor does not create one.
        /// </summary>
        public ME_Custom custom;
    }

	[Serializable]
	public class MixEnter
	{
        public uint allStep;                                //全局编程计数
        
        public byte entireMode;                             //全局模式
        public byte entireCustomRGB;                        //全局自定义RGB
        public byte entireR;
        public byte entireG;
        public byte entireB;

        /// <summary>
        /// Shaped 18 by 6, the transpose of ME_list.keyStr's 6 by 18 shape; the constructor fills
        /// all 108 cells, so none is null.
        /// </summary>
        public ME_Key[,] key = new ME_Key[18, 6];
       
		public MixEnter()
		{
			for (int i = 0; i < 18; ++i)
			{
				for (int j = 0; j < 6; ++j)
				{
					key[i, j] = new ME_Key();
				}
			}
            
		}
	}

    /// <summary>
    /// Wraps one step of an ME_Custom recording for a bound view: Name and Status are read from the
    /// shared recording on each get, while Interval is computed once when the object is built.
    /// </summary>
    public class ME_CustomStep : System.ComponentModel.INotifyPropertyChanged
    {
        #region 响应函数
        /// <summary>
        /// 属性变化函数
        /// </summary>
        /// <param name="Name"></param>
        internal void OnPropertyChanged(string Name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(Name));
        }


        #endregion 响应函数

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Keeps a reference to pk rather than a copy, so Name and Status follow later changes to
        /// pk's arrays. With isSumDelay the stored delays are cumulative, so the interval is this
        /// step's delay minus the previous one: delay {100, 250, 400} at curstep 2 gives 150, and
        /// curstep 0 uses its own value. Step is 1-based, so curstep 0 shows as 1.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            pkg = pk;
            actStep = curstep;
            Step = actStep + 1;

            if (isSumDelay)
            {
                if (curstep > 0)
                {
                    Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                }
                else
                {
                    Interval = pk.delay[curstep].ToString();
                }
            }
            else
            {
                Interval = pk.delay[curstep].ToString();
            }
        }

        /// <summary>
        /// Unlike Interval, setting Step raises no PropertyChanged.
        /// </summary>
        public int Step
        {
            get { return _Step; }
            set { _Step = value; }
        }

        public string Name
        {
            get
            {
                // Throws IndexOutOfRangeException if the step's row is 6 or more, or its col is 18
                // or more.
                return ME_list.keyStr[(int)pkg.row[actStep], (int)pkg.col[actStep]];
            }
        }

        public string Status
        {
            get
            {
                if(pkg.status[actStep] == 1)
                {
                    return "Down";
                }
                else
                {
                    return "Up";
                }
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
                _Interval = value;
                OnPropertyChanged("Interval");
            }
        }

        private ME_Custom pkg;                  //编程信息        
        private int actStep;                    //实际步骤
        private int _Step;                  //显示步骤

        private string _Interval;             //间隔时间
    }


    /// <summary>
    /// One playlist row for display. The constructors shorten the title to 30 width units and
    /// artist and album to 12, measured by StringHelper, and append "..." when text is cut.
    /// Example: a title of 20 two-unit characters has width 40, so it keeps its first 15 characters
    /// plus "...".
    /// </summary>
    public class Song : System.ComponentModel.INotifyPropertyChanged
    {
        private int _Num;
        private string _Title;
        private string _Artist;
        private string _Album;
        private string _Duration;
        private int _Index;                     //从实际总列表记录中的index
        private bool _IsPlaying;
        private bool _GoToPlay;             //执行PlayChanged事件

        private string _FilePath;               //文件路径

        /// <summary>
        /// Sets both ActualIndex and Num. duration.Substring(0, 8) throws
        /// ArgumentOutOfRangeException when duration has fewer than 8 characters, and it also
        /// throws when duration is null. A null title, artist or album has width 0 and is stored as
        /// null.
        /// </summary>
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            _Index = actualIndex;
            _Num = num;
            _IsPlaying = false;
            if (StringHelper.GetByteLength(title) > 30)
            {
                _Title = StringHelper.SubByteString(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }

            if (StringHelper.GetByteLength(artist) > 12)
            {
                _Artist = StringHelper.SubByteString(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }

            if (StringHelper.GetByteLength(album) > 12)
            {
                _Album = StringHelper.SubByteString(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }
            _Duration = duration.Substring(0, 8);
            _FilePath = filePath;
        }

        /// <summary>
        /// Leaves ActualIndex at 0 and takes the initial IsPlaying state from the caller; duration
        /// needs at least 8 characters.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            _Num = num;
            _IsPlaying = isPlaying;
            if (StringHelper.GetByteLength(title) > 30)
            {
                _Title = StringHelper.SubByteString(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }

            if (StringHelper.GetByteLength(artist) > 12)
            {
                _Artist = StringHelper.SubByteString(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }

            if (StringHelper.GetByteLength(album) > 12)
            {
                _Album = StringHelper.SubByteString(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }
            _Duration = duration.Substring(0, 8);
            _FilePath = filePath;
        }

        /// <summary>
        /// The only constructor that accepts a duration of 8 characters or fewer, keeping it whole;
        /// ActualIndex and Num stay 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (StringHelper.GetByteLength(title) > 30)
            {
                _Title = StringHelper.SubByteString(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }

            if (StringHelper.GetByteLength(artist) > 12)
            {
                _Artist = StringHelper.SubByteString(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }

            if (StringHelper.GetByteLength(album) > 12)
            {
                _Album = StringHelper.SubByteString(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }

            if (duration.Length > 8)
            {
                _Duration = duration.Substring(0, 8);
            }
            else
            {
                _Duration = duration;
            }
            _FilePath = filePath;
            _IsPlaying = false;
        }

        /// <summary>
        /// Same trimming as the first constructor, but Num stays 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            _IsPlaying = false;
            if (StringHelper.GetByteLength(title) > 30)
            {
                _Title = StringHelper.SubByteString(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }

            if (StringHelper.GetByteLength(artist) > 12)
            {
                _Artist = StringHelper.SubByteString(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }

            if (StringHelper.GetByteLength(album) > 12)
            {
                _Album = StringHelper.SubByteString(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }
            _Duration = duration.Substring(0, 8);
            _FilePath = filePath;
            _Index = actualIndex;
        }

        #region 响应函数
        /// <summary>
        /// 属性变化函数
        /// </summary>
        /// <param name="propertyName"></param>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        #endregion 响应函数

        /// <summary>
        /// 在播放序列中的实际排序
        /// </summary>
        public int ActualIndex
        {
            // Plain storage with no notification. The Title, Artist, Album, Duration and FilePath
            // setters likewise store the value as given, without trimming and without raising
            // PropertyChanged.
            get { return _Index; }
            set { _Index = value; }
        }

        public int Num
        {
            get
            {
                return _Num;
            }
            set
            {
                _Num = value;
                OnPropertyChanged("Num");
            }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public string Artist
        {
            get { return _Artist; }
            set { _Artist = value; }
        }

        public string Album
        {
            get { return _Album; }
            set { _Album = value; }
        }

        public string Duration
        {
            get { return _Duration; }
            set { _Duration = value; }
        }

        public event System.EventHandler PlayChanged;

        public bool IsPlaying
        {
            get { return _IsPlaying; }
            set 
            { 
                _IsPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        public bool GoToPlay
        {
            get { return _GoToPlay; }
            set
            {
                // The value is always stored. PlayChanged fires on each set to true while a
                // handler is attached, even if the value was already true; setting false fires
                // nothing, and no PropertyChanged is raised.
                _GoToPlay = value;

                if (PlayChanged != null)
                {
                    if (value == true)
                    {
                        PlayChanged(this, new EventArgs());
                    }
                }
            }
        }

        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
