/*
 * Turns stored key-macro steps, song metadata and about-page state into bindable objects for the
 * UI. ME_CustomStep reads one step of an ME_Custom by index and renders its key, press or release
 * state and delay. Song shortens its text fields for display using StringWidth, which counts
 * characters above U+00FF as two columns. AboutViewModel, a lazily created singleton, starts two
 * background loops on the first OPEN page command; ManualResetEvents set on open and reset on
 * unload pause or resume them.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using RenraDex.TextUtil;

namespace RenraDex.Keyboard.Pro21
{
    /// <summary>
    /// One row of a macro editor, a view over step curstep of the shared ME_Custom; only Interval
    /// is stored here, the rest is read live from mC.
    /// </summary>
    public class ME_CustomStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private ME_Custom mC;
        private int curstep;
        private int _Step;
        /// <summary>
        /// One-based position for display, set to curstep + 1 by the constructor.
        /// </summary>
        public int Step
        {
            get
            {
                return _Step;
            }
            set
            {
                _Step = value;
            }
        }
        /// <summary>
        /// Looked up on every read in ME_list.keyStr by this step's row and column, so edits to mC
        /// show without rebuilding the row.
        /// </summary>
        public string Name
        {
            get
            {
                string str;
                str = ME_list.keyStr[this.mC.row[curstep], this.mC.col[curstep]];
                return str;
            }
        }
        /// <summary>
        /// A status of 1 means the key goes down; any other value, including 0, is shown as a
        /// release.
        /// </summary>
        public string Status
        {
            get
            {
                string str;
                if (this.mC.status[curstep] == 1)
                {
                    str = "Press";
                }
                else
                {
                    str = "Release";
                }
                return str;
            }
        }
        /// <summary>
        /// Held as text so the grid can edit it; only this property raises PropertyChanged.
        /// </summary>
        private string _Interval;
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
        private void OnPropertyChanged(String str)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(str));
            }
        }
        /// <summary>
        /// With isSumDelay the delay array is read as running totals and each interval is the gap
        /// from the previous step, e.g. delays 100 and 250 give intervals "100" and "150";
        /// otherwise the stored delay is shown as is.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.mC = pk;
            this.curstep = curstep;
            Step = curstep + 1;
            if (isSumDelay == true)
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
    }
    /// <summary>
    /// A playlist entry whose text fields are cut to a display width when built; the setters store
    /// values without cutting them again.
    /// </summary>
    public class Song : INotifyPropertyChanged
    {
        private int num;
        private string title;
        private string artist;
        private string album;
        private string duration;
        /// <summary>
        /// Position in the source list, kept apart from the displayed Num so the list can be
        /// renumbered.
        /// </summary>
        private int actualindex;
        private string filepath;
        private bool isPlaying;
        private bool goToPlay;
        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Title is capped at 30 columns and artist and album at 12, each followed by "..." when
        /// cut, so a cut title can be up to 33 columns wide; a null field stays null because
        /// Measure returns 0 for it. Duration must hold at least 8 characters or Substring throws.
        /// </summary>
        public Song(int actualIndex, int num, string title, string artist, string album, string duration
            , string filePath)
        {
            this.actualindex = actualIndex;
            this.num = num;
            isPlaying = false;
            if (StringWidth.Measure(title) > 30)
            {
                this.title = StringWidth.Truncate(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }
            if (StringWidth.Measure(artist) > 12)
            {
                this.artist = StringWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (StringWidth.Measure(album) > 12)
            {
                this.album = StringWidth.Truncate(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filepath = filePath;
        }
        public int ActualIndex
        {
            get
            {
                return this.actualindex;
            }
            set
            {
                this.actualindex = value;
            }
        }
        public int Num
        {
            get
            {
                return num;
            }
            set
            {
                num = value;
                OnPropertyChanged("Num");
            }
        }
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                this.title = value;
            }
        }
        public string Artist
        {
            get
            {
                return artist;
            }
            set
            {
                this.artist = value;
            }
        }
        public string Album
        {
            get
            {
                return album;
            }
            set
            {
                this.album = value;
            }
        }
        public string Duration
        {
            get
            {
                return duration;
            }
            set
            {
                this.duration = value;
            }
        }
        /// <summary>
        /// Raised by the GoToPlay setter, not by IsPlaying.
        /// </summary>
        public event EventHandler PlayChanged;
        public bool IsPlaying
        {
            get
            {
                return this.isPlaying;
            }
            set
            {
                this.isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }
        public bool GoToPlay
        {
            get
            {
                return goToPlay;
            }
            set
            {
                goToPlay = value;
                // Only a set to true notifies, so resetting the flag to false afterwards raises
                // nothing.
                if (PlayChanged != null && value)
                {
                    PlayChanged(this, new EventArgs());
                }
            }
        }
        public string FilePath
        {
            get
            {
                return filepath;
            }
            set
            {
                filepath = value;
            }
        }
        /// <summary>
        /// Same width rules as the first constructor, but the playing state comes from the caller
        /// and ActualIndex keeps its default of 0.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration
            , string filePath)
        {
            this.num = num;
            this.isPlaying = isPlaying;
            if (StringWidth.Measure(title) > 30)
            {
                this.title = StringWidth.Truncate(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }
            if (StringWidth.Measure(artist) > 12)
            {
                this.artist = StringWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (StringWidth.Measure(album) > 12)
            {
                this.album = StringWidth.Truncate(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filepath = filePath;
        }
        /// <summary>
        /// The only constructor that accepts a duration shorter than 8 characters; longer ones are
        /// cut to 8.
        /// </summary>
        public Song(string title, string artist, string album, string duration
            , string filePath)
        {
            if (StringWidth.Measure(title) > 30)
            {
                this.title = StringWidth.Truncate(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }
            if (StringWidth.Measure(artist) > 12)
            {
                this.artist = StringWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (StringWidth.Measure(album) > 12)
            {
                this.album = StringWidth.Truncate(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }
            if (duration.Length > 8)
            {
                this.duration = duration.Substring(0, 8);
            }
            else
            {
                this.duration = duration;
            }
            this.filepath = filePath;
            this.isPlaying = false;
        }
        /// <summary>
        /// Duration again needs at least 8 characters; Num is left at 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration,
            string filePath, int actualIndex)
        {
            this.isPlaying = false;
            if (StringWidth.Measure(title) > 30)
            {
                this.title = StringWidth.Truncate(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }
            if (StringWidth.Measure(artist) > 12)
            {
                this.artist = StringWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (StringWidth.Measure(album) > 12)
            {
                this.album = StringWidth.Truncate(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filepath = filePath;
            this.actualindex = actualIndex;
        }
    }
}

namespace RenraDex.TextUtil
{
    /// <summary>
    /// Widths in display columns from the UTF-16 bytes: each code unit counts 1, plus 1 more when
    /// its high byte is non-zero.
    /// </summary>
    class StringWidth
    {
        /// <summary>
        /// E.g. "ab" encodes as 61 00 62 00 and gives 2, while a single CJK character U+4E2D
        /// encodes as 2D 4E and gives 2 as well; each half of a surrogate pair is counted on its
        /// own.
        /// </summary>
        public static int Measure(string str)
        {
            if (str == null)
                return 0;
            byte[] bytes = Encoding.Unicode.GetBytes(str);
            int result = 0;
            for (int i = 0; i < bytes.GetLength(0); i++)
            {
                // Even indices are low bytes in little-endian UTF-16; each one starts a new code
                // unit.
                if (i % 2 == 0)
                {
                    result++;
                    continue;
                }
                if (bytes[i] > 0)
                {
                    result++;
                }
            }
            return result;
        }
        /// <summary>
        /// Keeps the longest prefix whose width does not exceed count, dropping a wide character
        /// rather than splitting it. E.g. "a中b" with count 2 leaves the loop at byte 3 with width
        /// 2; that high byte is non-zero, so loop falls to 2 and only "a" is returned. For "ab" the
        /// high byte at 3 is zero, so loop rises to 4 and "ab" is kept whole.
        /// </summary>
        public static string Truncate(string str, int count)
        {
            if (str == null)
                return "";
            byte[] bytes = Encoding.Unicode.GetBytes(str);
            int i = 0;
            int loop;
            for (loop = 0; loop < bytes.GetLength(0) && i < count; loop++)
            {
                if (loop % 2 == 0)
                {
                    i++;
                    continue;
                }
                if (bytes[loop] > 0)
                {
                    i++;
                }
            }
            // An odd stop means the low byte of a character was counted but not its high byte;
            // since the byte count is even, bytes[loop] is always in range here.
            if (loop % 2 == 1)
            {
                if (bytes[loop] > 0)
                {
                    loop--;
                }
                else
                {
                    loop++;
                }
            }
            return Encoding.Unicode.GetString(bytes, 0, loop);
        }
    }
}

namespace RenraDex.Keyboard.Pro21 {
    /// <summary>
    /// Backs the about page: battery polling and three group numbers, driven by background threads
    /// that run only while the page is open.
    /// </summary>
    public class AboutViewModel : Helpers.ViewModelBase {
        public AboutViewModel() {
	}
	/// <summary>
	/// Created on first read of Instance; the setter can replace it.
	/// </summary>
	private static AboutViewModel _instance;
	public static AboutViewModel Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AboutViewModel();
			}
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}
	private uint _Group_Num;
	private uint _Group_Num2;
	private uint _Group_Num3;
	private uint _QQ_Num;
	private bool _IsNaviEnabled = true;
	private Thread _BatLevelThread;
	private Thread _GroupUpdate;
	private string _Bat_Level = "";
	/// <summary>
	/// Both events start unsignaled, so each loop blocks at WaitOne until the first OPEN.
	/// </summary>
	private ManualResetEvent _batManualResetEvent = new ManualResetEvent(false);
	private ManualResetEvent _groupManualResetEvent = new ManualResetEvent(false);
	public bool IsNaviEnabled
	{
		get
		{
			return this._IsNaviEnabled;
		}
		set
		{
			this._IsNaviEnabled = value;
			base.OnPropertyChanged("IsNaviEnabled");
		}
	}
	public string Bat_Level
	{
		get
		{
			return this._Bat_Level;
		}
		set
		{
			this._Bat_Level = value;
			base.OnPropertyChanged("Bat_Level");
		}
	}
	public uint Group_Num
	{
		get
		{
			return this._Group_Num;
		}
		set
		{
			this._Group_Num = value;
			base.OnPropertyChanged("Group_Num");
		}
	}
	public uint Group_Num2
	{
		get
		{
			return this._Group_Num2;
		}
		set
		{
			this._Group_Num2 = value;
			base.OnPropertyChanged("Group_Num2");
		}
	}
	public uint Group_Num3
	{
		get
		{
			return this._Group_Num3;
		}
		set
		{
			this._Group_Num3 = value;
			base.OnPropertyChanged("Group_Num3");
		}
	}
	public uint QQ_Num
	{
		get
		{
			return this._QQ_Num;
		}
		set
		{
			this._QQ_Num = value;
			base.OnPropertyChanged("QQ_Num");
		}
	}
	/// <summary>
	/// Opening goes through PageCmd so the load path and any explicit OPEN share the same start-up
	/// steps.
	/// </summary>
	public override void LoadedCmd_Execute(object parameter) {
		this.PageCmd.Execute("OPEN");
        }
	public override void UnloadedCmd_Execute(object parameter) {
		// Resetting the events makes both loops block at their next WaitOne; the threads are not
		// stopped and resume on the next OPEN.
		this._groupManualResetEvent.Reset();
		this._batManualResetEvent.Reset();
		if (base.CurPage != null)
		{
			base.CurPage = null;
		}
		base.UnloadedCmd_Execute(parameter);
	}
	public override bool PageCmd_CanExecute(object parameter) {
		return true;
	}
	/// <summary>
	/// The parameter is parsed case-insensitively, so "open" also works; a string that is not an
	/// AboutPageCmd name makes Enum.Parse throw.
	/// </summary>
	public override void PageCmd_Execute(object parameter) {
		if (((AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (string)parameter, true)) == AboutPageCmd.OPEN)
		{
			// Each thread is created once and reused across page visits; later OPENs only set the
			// event again.
			if (this._BatLevelThread == null)
			{
				this.BatLevelInit();
			}
			this._batManualResetEvent.Set();
			if (this._GroupUpdate == null)
			{
				this.UpdateInit();
			}
			this._groupManualResetEvent.Set();
			this.IsEnabled = true;
		}
	}
	/// <summary>
	/// Background threads do not keep the process alive, so the endless loop needs no shutdown
	/// step.
	/// </summary>
	public void BatLevelInit() {
		this._BatLevelThread = new Thread(new ThreadStart(this.BatLevelNavi));
		this._BatLevelThread.Priority = ThreadPriority.Lowest;
		this._BatLevelThread.IsBackground = true;
		this._BatLevelThread.Start();
	}
	private void UpdateInit() {
		this._GroupUpdate = new Thread(new ThreadStart(this.GroupUpdate));
		this._GroupUpdate.Priority = ThreadPriority.Lowest;
		this._GroupUpdate.IsBackground = true;
		this._GroupUpdate.Start();
	}
	/// <summary>
	/// Every 1.5 seconds while open, queues a two-byte request into the connected device's send
	/// ring buffer. A conn_index of -1 means no device and the write is skipped.
	/// </summary>
	private void BatLevelNavi() {
		for (;;)
		{
			this._batManualResetEvent.WaitOne();
			int connIndex = NavigationViewModel.Instance.conn_index;
			if (connIndex != -1)
			{
				NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr, 1] = 177;
				// Advances the write slot, wrapping after 512 entries, so the sender sees a new
				// request.
				NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr = (NavigationViewModel.Instance.fastConnList[connIndex].hidDev.sendBuf.writeAddr + 1) % 512;
			}
			Thread.Sleep(1500);
		}
	}
	/// <summary>
	/// Re-applies three fixed group numbers every 123 ms while open; each comparison means
	/// PropertyChanged fires only when a value actually differs.
	/// </summary>
	private void GroupUpdate() {
		for (;;)
		{
			this._groupManualResetEvent.WaitOne();
			if (this.Group_Num != 233721336U)
			{
				this.Group_Num = 233721336U;
			}
			if (this.Group_Num2 != 100378802U)
			{
				this.Group_Num2 = 100378802U;
			}
			if (this.Group_Num3 != 976205790U)
			{
				this.Group_Num3 = 976205790U;
			}
			Thread.Sleep(123);
		}
	}
}
}
