/*
 * Represents one track in a music list for data-bound display. The constructors shorten title,
 * artist and album by display width through TextHelper. They append "..." once the title passes 30
 * units or the artist or album passes 12, and they cut duration to its first eight characters.
 * Only Num and IsPlaying raise PropertyChanged. Setting GoToPlay to true raises the separate
 * PlayChanged event instead.
 */
using RenraDex.Common;
using System;
using System.ComponentModel;
using System.Windows;

namespace RenraDex.Keyboard.IFD68
{
    public class Song : INotifyPropertyChanged
    {
        private int actualIndex;
        private int num;
        private string title;
        private string artist;
        private string album;
        private string duration;
        private bool isPlaying;
        private bool goToPlay;
        private string filePath;

        // sorted index
        public int ActualIndex
        {
            get
            {
                return this.actualIndex;
            }
            set
            {
                this.actualIndex = value;
            }
        }

        // display index
        public int Num
        {
            get
            {
                return this.num;
            }
            set
            {
                this.num = value;
                // Raised so views bound to Num refresh when the number changes.
                this.OnPropertyChanged("Num");
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            // Unlike the constructors, this setter and those of Artist and Album store the value
            // without truncation and raise no change notification.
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

        /// <summary>
        /// Raised only from the GoToPlay setter, and only when it is set to true.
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
                // Bound views learn of play-state changes only through this notification.
                this.OnPropertyChanged("IsPlaying");
            }
        }

        public bool GoToPlay
        {
            get
            {
                return this.goToPlay;
            }
            set
            {
                this.goToPlay = value;
                // Setting false only stores the flag. Setting true again raises PlayChanged again,
                // even if the flag was already true.
                if (this.PlayChanged != null)
                {
                    if (value)
                        this.PlayChanged(this, new EventArgs());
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

        /// <summary>
        /// Sets both ActualIndex and Num; IsPlaying starts false.
        /// </summary>
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            this.actualIndex = actualIndex;

            this.num = num;

            this.isPlaying = false;

            // Display width, not character count, decides truncation. A title of 20 characters
            // that count two units each measures 40, which is above 30. It is cut to 15 of them,
            // which is 30 units, and "..." is appended. A title of exactly 30 units is kept whole.
            if (TextHelper.GetDisplayLength(title) > 30)
            {
                this.title = TextHelper.Truncate(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }

            // Artist and album use the tighter limit of 12 units, so "..." follows at most 12
            // units of text.
            if (TextHelper.GetDisplayLength(artist) > 12)
            {
                this.artist = TextHelper.Truncate(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }

            if (TextHelper.GetDisplayLength(album) > 12)
            {
                this.album = TextHelper.Truncate(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }

            // Keeps the first eight characters of duration. A shorter duration makes Substring
            // throw ArgumentOutOfRangeException, and a null one throws NullReferenceException.
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }

        // only for local music list
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            // IsPlaying comes from the caller here, and ActualIndex stays 0.
            this.num = num;

            this.isPlaying = isPlaying;

            if (TextHelper.GetDisplayLength(title) > 30)
            {
                this.title = TextHelper.Truncate(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }

            if (TextHelper.GetDisplayLength(artist) > 12)
            {
                this.artist = TextHelper.Truncate(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }

            if (TextHelper.GetDisplayLength(album) > 12)
            {
                this.album = TextHelper.Truncate(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }

            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }

        /// <summary>
        /// Leaves Num and ActualIndex at 0. This is the only constructor that checks duration's
        /// length first, so a duration of eight characters or fewer is kept as given.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (TextHelper.GetDisplayLength(title) > 30)
            {
                this.title = TextHelper.Truncate(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }

            if (TextHelper.GetDisplayLength(artist) > 12)
            {
                this.artist = TextHelper.Truncate(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }

            if (TextHelper.GetDisplayLength(album) > 12)
            {
                this.album = TextHelper.Truncate(album, 12) + "...";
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
            this.filePath = filePath;
            this.isPlaying = false;
        }

        /// <summary>
        /// Applies the same truncation as the first constructor, takes ActualIndex as the last
        /// argument and leaves Num at 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            this.isPlaying = false;

            if (TextHelper.GetDisplayLength(title) > 30)
            {
                this.title = TextHelper.Truncate(title, 30) + "...";
            }
            else
            {
                this.title = title;
            }

            if (TextHelper.GetDisplayLength(artist) > 12)
            {
                this.artist = TextHelper.Truncate(artist, 12) + "...";
            }
            else
            {
                this.artist = artist;
            }

            if (TextHelper.GetDisplayLength(album) > 12)
            {
                this.album = TextHelper.Truncate(album, 12) + "...";
            }
            else
            {
                this.album = album;
            }

            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
            this.actualIndex = actualIndex;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Protected internal and virtual, so derived classes can override it and code in the same
        /// assembly can call it.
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
