/*
 * Holds one track's display data and raises notifications when its display number or playing state
 * changes. Every constructor shortens the title to 30 display-width units and the artist and album
 * to 12, using GetCharCount and GetSubString, and appends DynaStr.info67 to any text it cuts.
 * Duration is cut to its first 8 characters. Setting GoToPlay to true raises PlayChanged, while
 * IsPlaying is a separate flag that is set from outside.
 */
using System;
using System.ComponentModel;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK108
{
    public class Song : INotifyPropertyChanged
    {
        int num;
        string title;
        string artist;
        string album;
        string duration;
        string filepath;
        int actualIndex;
        bool isPlaying = false;
        bool gotoplay = false;
        /// <summary>
        /// Constructor that takes both an actual index and a display number. Duration must be at
        /// least 8 characters long, because Substring(0, 8) throws otherwise.
        /// </summary>
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            this.actualIndex = actualIndex;
            this.num = num;
            isPlaying = false;
            //保证歌名显示不超过30字符
            if (title.GetCharCount() > 30)
            {
                this.title = title.GetSubString(30) + DynaStr.info67;
            }
            else
            {
                this.title = title;
            }
            // Artist and album have a limit of 12 width units, so 12 ASCII letters pass unchanged,
            // but 13 are cut to 12 plus the suffix.
            if (artist.GetCharCount() > 12)
            {
                this.artist = artist.GetSubString(12) + DynaStr.info67;
            }
            else
            {
                this.artist = artist;
            }
            if (album.GetCharCount() > 12)
            {
                this.album = album.GetSubString(12) + DynaStr.info67;
            }
            else
            {
                this.album = album;
            }
            // Keeps exactly the first 8 characters. A shorter or null duration throws here.
            this.duration = duration.Substring(0, 8);
            this.filepath = filePath;
        }
        /// <summary>
        /// Takes isPlaying from the caller and leaves actualIndex at 0.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            this.num = num;
            this.isPlaying = isPlaying;
            //保证歌名显示不超过30字符
            if (title.GetCharCount() > 30)
            {
                this.title = title.GetSubString(30) + DynaStr.info67;
            }
            else
            {
                this.title = title;
            }
            if (artist.GetCharCount() > 12)
            {
                this.artist = artist.GetSubString(12) + DynaStr.info67;
            }
            else
            {
                this.artist = artist;
            }
            if (album.GetCharCount() > 12)
            {
                this.album = album.GetSubString(12) + DynaStr.info67;
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filepath = filePath;
        }
        /// <summary>
        /// Sets neither num nor actualIndex, so both stay 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            //保证歌名显示不超过30字符
            if (title.GetCharCount() > 30)
            {
                this.title = title.GetSubString(30) + DynaStr.info67;
            }
            else
            {
                this.title = title;
            }
            if (artist.GetCharCount() > 12)
            {
                this.artist = artist.GetSubString(12) + DynaStr.info67;
            }
            else
            {
                this.artist = artist;
            }
            if (album.GetCharCount() > 12)
            {
                this.album = album.GetSubString(12) + DynaStr.info67;
            }
            else
            {
                this.album = album;
            }
            // Unlike the other constructors, this one keeps a duration of 8 or fewer characters
            // whole instead of throwing.
            if (duration.Length > 8)
            {
                this.duration = duration.Substring(0, 8);
            }
            else
            {
                this.duration = duration;
            }
            this.filepath = filePath;
            isPlaying = false;
        }

        /// <summary>
        /// Sets actualIndex but leaves num at 0. Duration again needs at least 8 characters.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            isPlaying = false;
            //保证歌名显示不超过30字符
            if (title.GetCharCount() > 30)
            {
                this.title = title.GetSubString(30) + DynaStr.info67;
            }
            else
            {
                this.title = title;
            }
            if (artist.GetCharCount() > 12)
            {
                this.artist = artist.GetSubString(12) + DynaStr.info67;
            }
            else
            {
                this.artist = artist;
            }
            if (album.GetCharCount() > 12)
            {
                this.album = album.GetSubString(12) + DynaStr.info67;
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filepath = filePath;
            this.actualIndex = actualIndex;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The setters of ActualIndex, Title, Artist, Album, Duration and FilePath raise no
        /// PropertyChanged. Only Num and IsPlaying notify listeners of changes.
        /// </summary>
        public int ActualIndex
        {
            get { return actualIndex; }
            set { actualIndex = value; }
        }
        public int Num
        {
            get { return num; }
            set
            {
                num = value;
                OnPropertyChanged(DynaStr.info38);
            }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public string Artist
        {
            get { return artist; }
            set { artist = value; }
        }
        public string Album
        {
            get { return album; }
            set { album = value; }
        }
        public string Duration
        {
            get { return duration; }
            set { duration = value; }
        }
        /// <summary>
        /// Raised only from the GoToPlay setter.
        /// </summary>
        public event EventHandler PlayChanged;

        public bool IsPlaying
        {
            get { return isPlaying; }
            set
            {
                isPlaying = value;
                OnPropertyChanged(DynaStr.info46);
            }
        }
        public bool GoToPlay
        {
            get { return gotoplay; }
            set
            {
                // Stores the value, then raises PlayChanged only when the value is true and a
                // handler exists. Setting true again raises it again, while false is stored
                // without an event.
                gotoplay = value; 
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
            get { return filepath; }
            set { filepath = value; }
        }
    }
}
