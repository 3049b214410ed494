/*
 * Holds one playlist track's display data and notifies bindings when its number or playing state
 * changes. Each constructor shortens long text using StringHelper's display width, where wide
 * characters count as 2 units. Titles are kept to 30 units, and artist and album to 12, with ".."
 * appended when cut. The constructors differ only in which of ActualIndex, Num and IsPlaying they
 * set. Setting GoToPlay to true raises PlayChanged, so a play request can be handled separately
 * from the IsPlaying flag.
 */
using RenraDex.Helpers;
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.GD64SE
{
    public class Song : INotifyPropertyChanged
    {
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            this.actualIndex = actualIndex;
            this.num = num;
            this.isPlaying = false;
            // Example: a 40-letter ASCII title becomes its first 30 letters plus "..", and a title
            // of 20 Chinese characters measures 40 units, so it becomes its first 15 characters
            // plus "..".
            if (StringHelper.GetLength(title) > 30)
            {
                this._title = StringHelper.SubString(title, 30) + "..";
            }
            else
            {
                this._title = title;
            }
            if (StringHelper.GetLength(artist) > 12)
            {
                this._artist = StringHelper.SubString(artist, 12) + "..";
            }
            else
            {
                this._artist = artist;
            }
            if (StringHelper.GetLength(album) > 12)
            {
                this._album = StringHelper.SubString(album, 12) + "..";
            }
            else
            {
                this._album = album;
            }
            // Takes exactly the first eight characters, so this constructor requires a duration
            // string at least eight characters long.
            this._duration = duration.Substring(0, 8);
            this._filepath = filePath;
        }

        /// <summary>
        /// Unlike the other constructors, this one takes the initial playing state from the caller
        /// and leaves actualIndex at 0.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            this.num = num;
            this.isPlaying = isPlaying;
            if (StringHelper.GetLength(title) > 30)
            {
                this._title = StringHelper.SubString(title, 30) + "..";
            }
            else
            {
                this._title = title;
            }
            if (StringHelper.GetLength(artist) > 12)
            {
                this._artist = StringHelper.SubString(artist, 12) + "..";
            }
            else
            {
                this._artist = artist;
            }
            if (StringHelper.GetLength(album) > 12)
            {
                this._album = StringHelper.SubString(album, 12) + "..";
            }
            else
            {
                this._album = album;
            }
            this._duration = duration.Substring(0, 8);
            this._filepath = filePath;
        }

        /// <summary>
        /// Sets neither actualIndex nor num, so both stay 0 until they are assigned.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {

            if (StringHelper.GetLength(title) > 30)
            {
                this._title = StringHelper.SubString(title, 30) + "..";
            }
            else
            {
                this._title = title;
            }
            if (StringHelper.GetLength(artist) > 12)
            {
                this._artist = StringHelper.SubString(artist, 12) + "..";
            }
            else
            {
                this._artist = artist;
            }
            if (StringHelper.GetLength(album) > 12)
            {
                this._album = StringHelper.SubString(album, 12) + "..";
            }
            else
            {
                this._album = album;
            }
            // The only constructor that accepts durations shorter than eight characters, keeping
            // them whole and cutting only longer ones.
            if (duration.Length > 8)
            {
                this._duration = duration.Substring(0, 8);
            }
            else
            {
                this._duration = duration;
            }
            this._filepath = filePath;

            isPlaying = false;
        }


        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            this.isPlaying = false;
            if (StringHelper.GetLength(title) > 30)
            {
                this._title = StringHelper.SubString(title, 30) + "..";
            }
            else
            {
                this._title = title;
            }
            if (StringHelper.GetLength(artist) > 12)
            {
                this._artist = StringHelper.SubString(artist, 12) + "..";
            }
            else
            {
                this._artist = artist;
            }
            if (StringHelper.GetLength(album) > 12)
            {
                this._album = StringHelper.SubString(album, 12) + "..";
            }
            else
            {
                this._album = album;
            }
            this._duration = duration.Substring(0, 8);
            this._filepath = filePath;
            this.actualIndex = actualIndex;
        }

        /// <summary>
        /// Kept separate from Num, and its setter raises no change event, so it can record a
        /// position that differs from the displayed number.
        /// </summary>
        private int actualIndex;
        public int ActualIndex
        {
            get { return actualIndex; }
            set { actualIndex = value; }
        }

        private int num;
        public int Num
        {
            get { return num; }
            // Raises PropertyChanged so a bound list refreshes the shown number after renumbering.
            set { 
                num = value;
                OnPropertyChanged("Num");
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            // Setting Title directly stores the text as given, without the width-based shortening
            // the constructors apply.
            set { _title = value; }
        }

        private string _artist;
        public string Artist
        {
            get { return _artist; }
            set { _artist = value; }
        }

        private string _album;
        public string Album
        {
            get { return _album; }
            set { _album = value; }
        }

        private string _duration;
        public string Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        #region 两个需要绑定的属性
        //isPlaying 并用来显示“播放”图标
        public event EventHandler PlayChanged;

        private bool isPlaying;
        public bool IsPlaying
        {
            get { return isPlaying;}
            set {
                isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        private bool goToPlay;
        public bool GoToPlay
        {
            get { return goToPlay; }
            // The value is stored either way, but PlayChanged fires only when true is assigned and
            // a handler is attached. Assigning false raises nothing, and neither does assigning
            // true with no handler.
            set {
                goToPlay = value;
                if(PlayChanged != null)
                {
                    if(value == true)
                        PlayChanged(this, new EventArgs());
                }
                    
            }
        }
        #endregion

        private string _filepath;
        public string FilePath
        {
            get { return _filepath; }
            set { _filepath = value; }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Only Num and IsPlaying call this, so changes to the other properties are not reported to
        /// bindings.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
