/*
 * Holds one playlist entry for display and binding. Every constructor shortens the title to a
 * display width of 30 and artist and album to 12 with StringHelper, where wide characters count as
 * two, and appends "..." when it cuts; each also keeps at most eight characters of duration. The
 * constructors differ in which of actualIndex, num and isPlaying they set, and any they skip keep
 * their defaults of 0 or false. Only Num and IsPlaying raise PropertyChanged, and GoToPlay raises
 * PlayChanged when it is set to true.
 */
using System;
using System.ComponentModel;
using RenraDex.Keyboard.Mix64;
namespace RenraDex.Keyboard.Mix64
{
    public class Song : INotifyPropertyChanged
    {
        private int num;
        private string title;
        private string artist;
        private string album;
        private string duration;
        private int actualIndex;
        private string filePath;
        private bool isPlaying;
        private bool goToPlay;
        /// <summary>
        /// Sets both actualIndex and num; isPlaying starts false.
        /// </summary>
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            this.actualIndex = actualIndex;
            this.num = num;
            this.isPlaying = false;
            // Example: a title of 20 Chinese characters measures 40, so it is cut to its first 15
            // characters plus "...", while 30 ASCII characters measure exactly 30 and stay whole;
            // a null title measures 0 and stays null.
            if (StringHelper.Length(title) > 30)
            {
                this.title = StringHelper.SubStr(title, 30)+"...";
            }
            else
            {
                this.title = title;
            }
            if (StringHelper.Length(artist) > 12)
            {
                this.artist = StringHelper.SubStr(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (StringHelper.Length(album) > 12)
            {
                this.album = StringHelper.SubStr(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }
            // Substring(0, 8) runs with no length check, so a duration shorter than eight
            // characters throws ArgumentOutOfRangeException and a null one throws
            // NullReferenceException.
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;

        }
        /// <summary>
        /// Takes isPlaying from the caller and leaves actualIndex at 0.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            this.num = num;
            this.isPlaying = isPlaying;
            if (StringHelper.Length(title) > 30)
            {
                this.title = StringHelper.SubStr(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }
            if (StringHelper.Length(artist) > 12)
            {
                this.artist = StringHelper.SubStr(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (StringHelper.Length(album) > 12)
            {
                this.album = StringHelper.SubStr(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }
        /// <summary>
        /// Sets neither num nor actualIndex, so both stay 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (StringHelper.Length(title) > 30)
            {
                this.title = StringHelper.SubStr(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }
            if (StringHelper.Length(artist) > 12)
            {
                this.artist = StringHelper.SubStr(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (StringHelper.Length(album) > 12)
            {
                this.album = StringHelper.SubStr(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }
            // Unlike the other constructors, this one keeps a duration of eight or fewer
            // characters unchanged and only trims longer ones.
            if (duration.Length > 8)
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
        /// <summary>
        /// Leaves num at 0; isPlaying is set to false.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath,int actualIndex)
        {
            
            this.isPlaying = false;
            if (StringHelper.Length(title) > 30)
            {
                this.title = StringHelper.SubStr(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }
            if (StringHelper.Length(artist) > 12)
            {
                this.artist = StringHelper.SubStr(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }
            if (StringHelper.Length(album) > 12)
            {
                this.album = StringHelper.SubStr(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
            this.actualIndex = actualIndex;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// 音乐的实际顺序
        /// </summary>
        public int ActualIndex
        {
            get
            {
                return actualIndex;
            }
            // Setting ActualIndex, Title, Artist, Album, Duration or FilePath raises no change
            // notification, and these setters store values as given, without the constructors'
            // truncation.
            set
            {
                actualIndex = value;
            }
        }
        /// <summary>
        /// 播放列表序号
        /// </summary>
        public int Num
        {
            get { return num; }
            set
            {
                num = value;
                OnPropertyChanged(nameof(Num));
            }
        }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        /// <summary>
        /// 艺人
        /// </summary>
        public string Artist
        {
            get { return artist; }
            set { artist = value; }
        }
        /// <summary>
        /// 专辑
        /// </summary>
        public string Album
        {
            get { return album; }
            set { album = value; }
        }
        /// <summary>
        /// 播放时长
        /// </summary>
        public string Duration
        {
            get { return duration; }
            set { duration = value; }
        }
        /// <summary>
        /// Raised only from the GoToPlay setter.
        /// </summary>
        public event EventHandler PlayChanged;
        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool IsPlaying
        {
            get { return isPlaying; }
            set
            {
                this.isPlaying = value;
                OnPropertyChanged(nameof(IsPlaying));
            }
        }
        /// <summary>
        /// 是否进入播放
        /// </summary>
        public bool GoToPlay
        {
            get { return goToPlay; }
            set
            {
                // The value is stored first; every assignment of true fires PlayChanged, even when
                // it was already true, while false fires nothing, and no PropertyChanged is raised
                // either way.
                this.goToPlay = value;
                if (PlayChanged != null)
                {
                    if (value)
                    {
                        PlayChanged(this, new EventArgs());
                    }
                }
            }
        }
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
            }
        }
    }
}
