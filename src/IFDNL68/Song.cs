/*
 * Represents one track as a bindable list row and shortens title, artist and album for display at
 * construction. Each constructor measures text with StringWidth.GetWidth, where characters above
 * U+00FF count as two. Overlong values are cut with StringWidth.Truncate and get "..." appended.
 * Num and IsPlaying raise PropertyChanged when set, setting GoToPlay to true raises PlayChanged,
 * and the other setters raise nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.IFDNL68
{
    public class Song : INotifyPropertyChanged
    {
        private int _num;
        private string _title;
        private string _artist;
        private string _album;
        private string _duration;
        private int _actualIndex;
        private string _filePath;
        private bool _isPlaying = false;
        private bool _goToPlay = false;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler PlayChanged;

        /// <summary>
        /// Title is cut at width 30, and artist and album at width 12. A 40-letter ASCII title
        /// keeps its first 30 letters plus "...", while a title of 10 characters in the U+4E00
        /// range measures 20 and is kept whole. A null title measures 0 and stays null. duration
        /// needs at least 8 characters or Substring throws ArgumentOutOfRangeException, and longer
        /// values keep only their first 8.
        /// </summary>
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            this._actualIndex = actualIndex;
            this._num = num;
            this._isPlaying = false;
            if (StringWidth.GetWidth(title) > 30)
            {
                this._title = StringWidth.Truncate(title, 30) + "...";
            }
            else
            {
                this._title = title;
            }
            if (StringWidth.GetWidth(artist) > 12)
            {
                this._artist = StringWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                this._artist = artist;
            }
            if (StringWidth.GetWidth(album) > 12)
            {
                this._album = StringWidth.Truncate(album, 12) + "...";
            }
            else
            {
                this._album = album;
            }
            this._duration = duration.Substring(0, 8);
            this._filePath = filePath;
        }

        /// <summary>
        /// Trims the same way as the first constructor, but sets IsPlaying from the argument
        /// instead of setting ActualIndex, which stays 0.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            this._num = num;
            this._isPlaying = isPlaying;
            if (StringWidth.GetWidth(title) > 30)
            {
                this._title = StringWidth.Truncate(title, 30) + "...";
            }
            else
            {
                this._title = title;
            }
            if (StringWidth.GetWidth(artist) > 12)
            {
                this._artist = StringWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                this._artist = artist;
            }
            if (StringWidth.GetWidth(album) > 12)
            {
                this._album = StringWidth.Truncate(album, 12) + "...";
            }
            else
            {
                this._album = album;
            }
            this._duration = duration.Substring(0, 8);
            this._filePath = filePath;
        }

        /// <summary>
        /// This is the only constructor that accepts a duration shorter than 8 characters, and it
        /// keeps such a value unchanged. Num and ActualIndex stay 0. A null duration still throws
        /// NullReferenceException at the Length check.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (StringWidth.GetWidth(title) > 30)
            {
                this._title = StringWidth.Truncate(title, 30) + "...";
            }
            else
            {
                this._title = title;
            }
            if (StringWidth.GetWidth(artist) > 12)
            {
                this._artist = StringWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                this._artist = artist;
            }
            if (StringWidth.GetWidth(album) > 12)
            {
                this._album = StringWidth.Truncate(album, 12) + "...";
            }
            else
            {
                this._album = album;
            }
            if(duration.Length > 8)
            {
                this._duration = duration.Substring(0, 8);
            }
            else
            {
                this._duration = duration;
            }
            
            this._filePath = filePath;
            this._isPlaying = false;
        }

        /// <summary>
        /// Works like the first constructor but takes no number, so Num stays 0, and duration again
        /// needs at least 8 characters.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            this._isPlaying = false;
            if (StringWidth.GetWidth(title) > 30)
            {
                this._title = StringWidth.Truncate(title, 30) + "...";
            }
            else
            {
                this._title = title;
            }
            if (StringWidth.GetWidth(artist) > 12)
            {
                this._artist = StringWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                this._artist = artist;
            }
            if (StringWidth.GetWidth(album) > 12)
            {
                this._album = StringWidth.Truncate(album, 12) + "...";
            }
            else
            {
                this._album = album;
            }
            this._duration = duration.Substring(0, 8);
            this._filePath = filePath;
            this._actualIndex = actualIndex;
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// ActualIndex, Title, Artist, Album, Duration and FilePath raise no change notification,
        /// so a bound view does not refresh when they are set after construction. Values assigned
        /// through these setters are also not trimmed.
        /// </summary>
        public int ActualIndex
        {
            get
            {
                return this._actualIndex;
            }
            set
            {
                this._actualIndex = value;
            }
        }

        public int Num
        {
            get
            {
                return this._num;
            }
            set
            {
                this._num = value;
                this.OnPropertyChanged("Num");
            }
        }

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
            }
        }

        public string Artist
        {
            get
            {
                return this._artist;
            }
            set
            {
                this._artist = value;
            }
        }

        public string Album
        {
            get
            {
                return this._album;
            }
            set
            {
                this._album = value;
            }
        }

        public string Duration
        {
            get
            {
                return this._duration;
            }
            set
            {
                this._duration = value;
            }
        }

        

        public bool IsPlaying
        {
            get
            {
                return this._isPlaying;
            }
            set
            {
                this._isPlaying = value;
                // Raised after the field is stored, so handlers that read IsPlaying see the new
                // value.
                this.OnPropertyChanged("IsPlaying");
            }
        }

        /// <summary>
        /// The value is always stored, but PlayChanged fires only when the new value is true and a
        /// handler is attached. Setting true twice fires it twice, and setting false fires nothing
        /// and raises no PropertyChanged.
        /// </summary>
        public bool GoToPlay
        {
            get
            {
                return this._goToPlay;
            }
            set
            {
                this._goToPlay = value;
                if (this.PlayChanged != null)
                {
                    if (value)
                    {
                        this.PlayChanged(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Stored as given, and nothing here checks the path.
        /// </summary>
        public string FilePath
        {
            get
            {
                return this._filePath;
            }
            set
            {
                this._filePath = value;
            }
        }
    }
}
