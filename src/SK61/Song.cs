/*
 * Represents one music track for data binding and shortens its text fields at construction so they
 * fit display columns. Each constructor trims title to 30 and artist and album to 12 width units
 * through CutBytes, appending "...", and cuts duration to its first eight characters. Num and
 * IsPlaying announce changes through PropertyChanged, while setting GoToPlay to true raises
 * PlayChanged for its subscribers.
 */
using System;
using System.ComponentModel;
using RenraDex.Common;

namespace RenraDex.Keyboard.SK61
{
    //音乐实体类
    public class Song : INotifyPropertyChanged
    {
        #region 字段
        private int num; //序号
        private string title; //音乐标题   
        private string artist; //艺术家
        private string album;//专辑名称
        private string duration;//音乐时长
        /// <summary>
        /// Set only by the first and fourth constructors, so the others leave it 0; num likewise
        /// stays 0 unless the first or second constructor is used.
        /// </summary>
        private int actualIndex; // 实际序号
        private string filePath;//文件路径
        private bool isPlaying;//是否正在播放曲目
        private bool goToPlay;//跳转播放
        #endregion

        #region 构造函数
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            this.actualIndex = actualIndex;
            this.num = num;
            this.isPlaying = false;
            // Width is counted by Nbytes, so 20 CJK characters measure 40 and are cut to 15
            // characters plus "...", while 30 Latin letters pass unchanged. A null title measures
            // 0 and is stored as null.
            if (title.Nbytes() > 30)
            {
                this.title = title.CutBytes(30) + "...";
            }
            else
            {
                this.title = title;
            }
            // Artist and album use the tighter limit of 12 units, which keeps 12 Latin or 6 CJK
            // characters before "...".
            if (artist.Nbytes() > 12)
            {
                this.artist = artist.CutBytes(12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (album.Nbytes() > 12)
            {
                this.album = album.CutBytes(12) + "...";
            }
            else
            {
                this.album = album;
            }
            // Substring(0, 8) throws ArgumentOutOfRangeException when duration is shorter than
            // eight characters and NullReferenceException when it is null; "00:03:25.1234567"
            // becomes "00:03:25".
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            this.num = num;
            // Only this constructor takes the playing flag from the caller; the rest set isPlaying
            // to false.
            this.isPlaying = isPlaying;
            if (title.Nbytes() > 30)
            {
                this.title = title.CutBytes(30) + "...";
            }
            else
            {
                this.title = title;
            }
            if (artist.Nbytes() > 12)
            {
                this.artist = artist.CutBytes(12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (album.Nbytes() > 12)
            {
                this.album = album.CutBytes(12) + "...";
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }
        /// <summary>
        /// Unlike the others, this constructor only cuts duration when it is at least 8
        /// characters, and keeps it whole otherwise.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (title.Nbytes() > 30)
            {
                this.title = title.CutBytes(30) + "...";
            }
            else
            {
                this.title = title;
            }
            if (artist.Nbytes() > 12)
            {
                this.artist = artist.CutBytes(12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (album.Nbytes() > 12)
            {
                this.album = album.CutBytes(12) + "...";
            }
            else
            {
                this.album = album;
            }
            if (duration.Length >= 8)
            {
                this.duration = duration.Substring(0, 8);
            }
            else
            {
                this.duration = duration;
            }
            this.filePath = filePath;
            this.isPlaying = false;
        }

        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            this.isPlaying = false;
            if (title.Nbytes() > 30)
            {
                this.title = title.CutBytes(30) + "...";
            }
            else
            {
                this.title = title;
            }
            if (artist.Nbytes() > 12)
            {
                this.artist = artist.CutBytes(12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (album.Nbytes() > 12)
            {
                this.album = album.CutBytes(12) + "...";
            }
            else
            {
                this.album = album;
            }
            // Unlike the constructor above, a short duration here throws instead of being kept.
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
            this.actualIndex = actualIndex;
        }

        #endregion

        #region 属性

        public int ActualIndex
        {
            get { return actualIndex; }
            set { actualIndex = value; }
        }
        //序号
        public int Num
        {
            get { return num; }
            // Raises PropertyChanged so bound views refresh the number; the Title, Artist, Album,
            // Duration and FilePath setters raise nothing, so changing them after binding does not
            // update views by itself.
            set { 
                num = value;
                
                this.OnPropertyChanged("Num");
            }
        }
        //曲目标题
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        //演出人
        public string Artist
        { get { return artist; } set { artist = value; } }
        //专辑名称
        public string Album
        { get { return album; } set { album = value; } }
        //播放时长
        public string Duration
        { get { return duration; } set { duration = value; } }
        //文件路径
        public string FilePath
        { get { return filePath; } set { filePath = value; } }
        /// <summary>
        /// GoToPlay 置为 true 时，触发切换音乐
        /// </summary>
        private EventHandler playChanged;

        /// <summary>
        /// Custom accessors route subscriptions to the private playChanged delegate, which only the
        /// GoToPlay setter invokes.
        /// </summary>
        public event EventHandler PlayChanged
        {
            add { playChanged += value; }
            remove { playChanged -= value; }
        }
        //当前歌曲是否播放
        public bool IsPlaying
        {
            get { return isPlaying; }
            set { 
                isPlaying = value;
                this.OnPropertyChanged("IsPlaying");
            }
        }
        public bool GoToPlay
        {
            get { return goToPlay; }
            // The value is stored every time, but the event fires only for true and only when
            // there are subscribers; setting true twice fires twice, and setting false raises
            // nothing.
            set {
                goToPlay = value;
                if (playChanged != null)
                {
                    if(value)
                        playChanged(this, new EventArgs());
                }
            }
        }
        #endregion


        #region 接口

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name when any handler is attached; derived classes
        /// can override it to add their own handling.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
