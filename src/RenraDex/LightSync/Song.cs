/*
 * Represents one song entry. Each constructor shortens text with StringOperator's width measure,
 * in which characters below U+0100 count 1 and others count 2. Titles over 30 units become the
 * first 30 units plus "...", and artist or album over 12 units become the first 12 plus "...".
 * Only Num and IsPlaying raise PropertyChanged. Setting GoToPlay to true raises the separate
 * PlayChanged event, so playback requests travel apart from display updates. The constructors
 * differ in which of index, number and playing state they take, and in how they treat short
 * durations.
 */
using TextHelpers;
using System;
using System.ComponentModel;
using System.Windows;

namespace RenraDex.LightSync
{
    public class Song : INotifyPropertyChanged
    {

        /// <summary>
        /// Left at 0 by the constructors that do not take it.
        /// </summary>
        private int _actualIndex;
        private int _num;
        private string _title;
        private string _artist;
        private string _album;
        private string _duration;
        private bool _isPlaying;
        /// <summary>
        /// Only stored; setting it raises PlayChanged rather than PropertyChanged.
        /// </summary>
        private bool _goToPlay;
        private string _filepath;
        /// <summary>
        /// Takes index and number and starts not playing.
        /// </summary>
        public Song(int actualIndex,int num,string title,string artist,string album, string duration,string filePath)
        {
            this._actualIndex = actualIndex;
            this._num = num;
            this._isPlaying = false;
            // For example, a 20-character CJK title measures 40 units, so it is cut to its first
            // 15 characters and gets "..." appended. A null title measures 0 and stays null.
            if (StringOperator.GetByteLength(title) > 30)
            {
                this._title = StringOperator.SubString(title, 30) + "...";
            }
            else
            {
                this._title = title;
            }
            if (StringOperator.GetByteLength(artist) > 12)
            {
                this._artist = StringOperator.SubString(artist, 12) + "...";
            }
            else
            {
                this._artist = artist;
            }
            if (StringOperator.GetByteLength(album) > 12)
            {
                this._album = StringOperator.SubString(album, 12) + "...";
            }
            else
            {
                this._album = album;
            }
            // The duration needs at least 8 characters: a shorter one throws
            // ArgumentOutOfRangeException and null throws NullReferenceException.
            this._duration = duration.Substring(0, 8);
            this._filepath = filePath;
        }
        /// <summary>
        /// Takes the playing state from the caller and leaves ActualIndex at 0.
        /// </summary>
        public Song(int num,bool isPlaying, string title, string artist, string album, string duration,string filePath)
        {
            this._num = num;
            this._isPlaying = isPlaying;
            if (StringOperator.GetByteLength(title) > 30)
            {
                this._title = StringOperator.SubString(title, 30) + "...";
            }
            else
            {
                this._title = title;
            }
            if (StringOperator.GetByteLength(artist) > 12)
            {
                this._artist = StringOperator.SubString(artist, 12) + "...";
            }
            else
            {
                this._artist = artist;
            }
            if (StringOperator.GetByteLength(album) > 12)
            {
                this._album = StringOperator.SubString(album, 12) + "...";
            }
            else
            {
                this._album = album;
            }
            this._duration = duration.Substring(0, 8);
            this._filepath = filePath;
        }

        /// <summary>
        /// The only constructor that keeps durations of 8 characters or fewer whole; Num and
        /// ActualIndex stay 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (StringOperator.GetByteLength(title) > 30)
            {
                this._title = StringOperator.SubString(title, 30) + "...";
            }
            else
            {
                this._title = title;
            }
            if (StringOperator.GetByteLength(artist) > 12)
            {
                this._artist = StringOperator.SubString(artist, 12) + "...";
            }
            else
            {
                this._artist = artist;
            }
            if (StringOperator.GetByteLength(album) > 12)
            {
                this._album = StringOperator.SubString(album, 12) + "...";
            }
            else
            {
                this._album = album;
            }
            if (duration.Length > 8)
            {
                this._duration = duration.Substring(0, 8);
            }
            else
            {
                this._duration = duration;
            }
            this._filepath = filePath;
            this._isPlaying = false;
        }
        /// <summary>
        /// Takes the index last, leaves Num at 0, and still requires an 8-character duration.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath,int actualIndex)
        {
            this._isPlaying = false;
            if (StringOperator.GetByteLength(title) > 30)
            {
                this._title = StringOperator.SubString(title, 30) + "...";
            }
            else
            {
                this._title = title;
            }
            if (StringOperator.GetByteLength(artist) > 12)
            {
                this._artist = StringOperator.SubString(artist, 12) + "...";
            }
            else
            {
                this._artist = artist;
            }
            if (StringOperator.GetByteLength(album) > 12)
            {
                this._album = StringOperator.SubString(album, 12) + "...";
            }
            else
            {
                this._album = album;
            }
            this._duration = duration.Substring(0, 8);
            this._filepath = filePath;
            this._actualIndex = actualIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local means an unsubscribe between the check and the call
            // cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The setter raises no notification, unlike Num and IsPlaying.
        /// </summary>
        public int ActualIndex
        {
            get { return _actualIndex; }
            set
            {
                _actualIndex = value;
            }

        }

        public int Num
        {
            get { return _num; }
            set
            {
                _num = value;
                OnPropertyChanged("Num");
            }

        }
        /// <summary>
        /// Stores the value as given, because truncation happens only in the constructors.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set {
                _title = value;
            }
            
        }
        public string Artist
        {
            get { return _artist; }
            set
            {
                _artist = value;
            }
           
        }
        public string Album
        {
            get { return _album; }
            set {
                _album = value;
            }
        }

        public string Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }


        /// <summary>
        /// Raised only from the GoToPlay setter when it is set to true.
        /// </summary>
        public event EventHandler PlayChanged;

        public bool IsPlaying
        {
            get { return _isPlaying; }
            set {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        public bool GoToPlay
        {
            get { return _goToPlay; }
            set {
                _goToPlay = value;
                // Setting false, or true with no subscribers, only stores the value; setting true
                // again raises the event again.
                if (this.PlayChanged != null)
                    if (value == true )
                        this.PlayChanged(this, new EventArgs());
            }
        }

        public string FilePath
        {
            get { return _filepath; }
            set { _filepath = value; }
        }
    }
}
