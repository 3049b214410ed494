/*
 * Represents one track as a row in a bound song list. Every constructor uses DisplayText to
 * shorten the title to a display width of 30 and the artist and album to 12, appending "..." when
 * text is cut. Each constructor also keeps the first eight characters of duration. Num and
 * IsPlaying raise PropertyChanged when set. GoToPlay raises PlayChanged when set to true, so a
 * subscriber can react. The other properties raise no change notice.
 */
using System;
using System.ComponentModel;
using RenraDex.Utility;

namespace RenraDex.Keyboard.Pro84
{
    public class Song : INotifyPropertyChanged
    {
        private int num;

        private bool isPlaying;

        private bool gotoPlay;

        private int index;

        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            index = actualIndex;
            this.num = num;
            this.isPlaying = false;

            // Width counts 1 for each character below U+0100 and 2 otherwise. A 40-letter ASCII
            // title becomes its first 30 letters plus "...", and 20 CJK characters (width 40)
            // become the first 15 plus "...". A null title has width 0 and stays null.
            if (DisplayText.GetWidth(title) > 30) { Title = DisplayText.Cut(title, 30) + "..."; }
            else { Title = title; }

            if (DisplayText.GetWidth(artist) > 12) { Artist = DisplayText.Cut(artist, 12) + "..."; }
            else { Artist = artist; }

            if (DisplayText.GetWidth(album) > 12) { Album = DisplayText.Cut(album, 12) + "..."; }
            else { Album = album; }

            // Substring throws ArgumentOutOfRangeException when duration has fewer than 8
            // characters and NullReferenceException when it is null. For "00:03:25.500" it keeps
            // "00:03:25".
            Duration = duration.Substring(0, 8);
            FilePath = filePath;
        }

        /// <summary>
        /// Applies the same shortening rules as the first constructor but takes the playing flag
        /// directly. ActualIndex stays 0.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            this.num = num;
            this.isPlaying = isPlaying;

            if (DisplayText.GetWidth(title) > 30) { Title = DisplayText.Cut(title, 30) + "..."; }
            else { Title = title; }

            if (DisplayText.GetWidth(artist) > 12) { Artist = DisplayText.Cut(artist, 12) + "..."; }
            else { Artist = artist; }

            if (DisplayText.GetWidth(album) > 12) { Album = DisplayText.Cut(album, 12) + "..."; }
            else { Album = album; }

            Duration = duration.Substring(0, 8);
            FilePath = filePath;
        }

        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (DisplayText.GetWidth(title) > 30) { Title = DisplayText.Cut(title, 30) + "..."; }
            else { Title = title; }

            if (DisplayText.GetWidth(artist) > 12) { Artist = DisplayText.Cut(artist, 12) + "..."; }
            else { Artist = artist; }

            if (DisplayText.GetWidth(album) > 12) { Album = DisplayText.Cut(album, 12) + "..."; }
            else { Album = album; }

            // Unlike the other constructors, this one leaves Duration null when duration is shorter
            // than 8 characters. Index stays 0 here.
            if (duration.Length >= 8) { Duration = duration.Substring(0, 8); }
            FilePath = filePath;
            this.isPlaying = false;
        }

        /// <summary>
        /// Gives the same result as the first constructor except that Num stays 0. The index comes
        /// as the last argument.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            this.isPlaying = false;

            if (DisplayText.GetWidth(title) > 30) { Title = DisplayText.Cut(title, 30) + "..."; }
            else { Title = title; }

            if (DisplayText.GetWidth(artist) > 12) { Artist = DisplayText.Cut(artist, 12) + "..."; }
            else { Artist = artist; }

            if (DisplayText.GetWidth(album) > 12) { Album = DisplayText.Cut(album, 12) + "..."; }
            else { Album = album; }

            Duration = duration.Substring(0, 8);
            FilePath = filePath;
            index = actualIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Setting ActualIndex raises no PropertyChanged, unlike Num.
        /// </summary>
        public int ActualIndex
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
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

        public string Title { get; set; }

        public string Artist { get; set; }

        public string Album { get; set; }

        public string Duration { get; set; }

        public event EventHandler PlayChanged;

        public bool IsPlaying
        {
            get
            {
                return isPlaying;
            }
            set
            {
                isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        public bool GoToPlay
        {
            get
            {
                return gotoPlay;
            }
            set
            {
                gotoPlay = value;
                if (this.PlayChanged != null && value == true)
                {
                    this.PlayChanged(this, new EventArgs());
                }
            }
        }

        public string FilePath { get; set; }
    }
}
