/*
 * Holds one track's display data for a bindable list, and supplies width-based string helpers that
 * shorten long text. Each constructor trims the title to width 30 and the artist and album to
 * width 12 via StringHelper.LenB and LeftB, adding ".." when it cuts, and keeps at most 8
 * characters of duration. Num and IsPlaying raise PropertyChanged. Setting GoToPlay to true raises
 * PlayChanged. The other setters raise nothing, so a bound view does not see their changes.
 */
using StringUtils;
using System;
using System.ComponentModel;
namespace RenraDex.Keyboard.Pro17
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
        /// Sets actualIndex and num separately; the other constructors leave one or both of them at
        /// 0.
        /// </summary>
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            this.actualIndex = actualIndex;
            this.num = num;
            isPlaying = false;
            // Width comes from LenB. A title of 40 ASCII letters keeps 30 plus "..", while 16 CJK
            // characters (width 32) keep 15 plus "..". A null title has width 0 and stays null.
            if (StringHelper.LenB(title) > 30)
            {
                this.title = StringHelper.LeftB(title, 30) + "..";
            }
            else
            {
                this.title = title;
            }
            if (StringHelper.LenB(artist) > 12)
            {
                this.artist = StringHelper.LeftB(artist, 12) + "..";
            }
            else
            {
                this.artist = artist;
            }
            if (StringHelper.LenB(album) > 12)
            {
                this.album = StringHelper.LeftB(album, 12) + "..";
            }
            else
            {
                this.album = album;
            }
            // duration must have at least 8 characters, or Substring throws
            // ArgumentOutOfRangeException; a null duration throws NullReferenceException.
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            this.num = num;
            this.isPlaying = isPlaying;
            if (StringHelper.LenB(title) > 30)
            {
                this.title = StringHelper.LeftB(title, 30) + "..";
            }
            else
            {
                this.title = title;
            }
            if (StringHelper.LenB(artist) > 12)
            {
                this.artist = StringHelper.LeftB(artist, 12) + "..";
            }
            else
            {
                this.artist = artist;
            }
            if (StringHelper.LenB(album) > 12)
            {
                this.album = StringHelper.LeftB(album, 12) + "..";
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (StringHelper.LenB(title) > 30)
            {
                this.title = StringHelper.LeftB(title, 30) + "..";
            }
            else
            {
                this.title = title;
            }
            if (StringHelper.LenB(artist) > 12)
            {
                this.artist = StringHelper.LeftB(artist, 12) + "..";
            }
            else
            {
                this.artist = artist;
            }
            if (StringHelper.LenB(album) > 12)
            {
                this.album = StringHelper.LeftB(album, 12) + "..";
            }
            else
            {
                this.album = album;
            }
            // Unlike the other constructors, this one accepts a duration shorter than 8 characters
            // and keeps it whole.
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
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            this.isPlaying = false;
            if (StringHelper.LenB(title) > 30)
            {
                this.title = StringHelper.LeftB(title, 30) + "..";
            }
            else
            {
                this.title = title;
            }
            if (StringHelper.LenB(artist) > 12)
            {
                this.artist = StringHelper.LeftB(artist, 12) + "..";
            }
            else
            {
                this.artist = artist;
            }
            if (StringHelper.LenB(album) > 12)
            {
                this.album = StringHelper.LeftB(album, 12) + "..";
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
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public int ActualIndex
        {
            get { return actualIndex; }
            set { actualIndex = value; }
        }
        public int Num
        {
            get
            {
                return this.num;
            }
            set
            {
                this.num = value;
                this.OnPropertyChanged("Num");
            }
        }
        public string Title
        {
            get
            {
                return this.title;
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
                return this.artist;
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
                return this.album;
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
                return this.duration;
            }
            set
            {
                this.duration = value;
            }
        }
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
                this.OnPropertyChanged("IsPlaying");
            }
        }
        /// <summary>
        /// goToPlay is stored on every set, but PlayChanged fires only for true and only when a
        /// handler is attached, so setting false notifies nothing.
        /// </summary>
        public bool GoToPlay
        {
            get
            {
                return this.goToPlay;
            }
            set
            {
                this.goToPlay = value;
                if (this.PlayChanged != null)
                {
                    if (value)
                    {
                        this.PlayChanged(this, new EventArgs());
                    }
                }
            }
        }
        public string FilePath
        {
            get
            {
                return this.filePath;
            }
            set
            {
                this.filePath = value;
            }
        }
    }
}
namespace StringUtils
{
    /// <summary>
    /// Measures and cuts strings by display width: a UTF-16 unit whose high byte is zero counts 1,
    /// and any other unit counts 2.
    /// </summary>
    class StringHelper
    {
        public static int LenB(string str)
        {
            if (str == null)
                return 0;
            // Encoding.Unicode is little-endian UTF-16, so even indexes hold each unit's low byte
            // and odd indexes its high byte. Each unit adds 1, plus 1 more if its high byte is
            // nonzero: "a" (61 00) counts 1 and "中" (2D 4E) counts 2.
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(str);
            int lenB = 0;
            for (int i = 0; i < bytes.GetLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    lenB++;
                }
                else if (bytes[i] > 0)//Double Bytes
                {
                    lenB++;
                }
            }
            return lenB;
        }
        public static string LeftB(string str, int len)
        {

            // A null input returns an empty string, not null.
            if (str == null)
                return "";
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(str);
            int charNum = 0;
            int i;
            // Counts width the same way as LenB until the count reaches len; i then points just
            // past the last byte counted.
            for (i = 0; i < bytes.GetLength(0) && charNum < len; i++)
            {
                if (i % 2 == 0)
                {
                    charNum++;
                }
                else if (bytes[i] > 0)
                {
                    charNum++;
                }
            }
            // An odd i means the loop stopped after a unit's low byte. If that unit's high byte is
            // nonzero, the wide character would exceed len and is dropped (i--); otherwise i++
            // takes its zero high byte. For example, "ab" with len 1 moves i from 1 to 2 and
            // returns "a", while "中文" with len 1 steps back to 0 and returns an empty string.
            if (i % 2 == 1)
            {
                if (bytes[i] > 0)
                {
                    i--;
                }
                else
                {
                    i++;
                }
            }
            len = i;
            // i is even here, so the decoded bytes end on a whole UTF-16 unit.
            return System.Text.Encoding.Unicode.GetString(bytes, 0, i);
        }
    }
}
