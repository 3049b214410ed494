/*
 * Holds one track as a display row. Every constructor shortens over-wide title, artist and album
 * text with DisplayWidth, appends "...", and cuts the duration to at most eight characters. The
 * four constructors differ in which of ActualIndex, Num and IsPlaying they fill. Only Num and
 * IsPlaying raise change notifications, and setting GoToPlay to true raises PlayChanged so a
 * listener can react to this row.
 */
using System;
using System.Windows;
using RenraDex.Common;

namespace RenraDex.Keyboard.MixSe64
{
    public class Song : System.ComponentModel.INotifyPropertyChanged
    {
        private int _Num;
        private string _Title;
        private string _Artist;
        private string _Album;
        private string _Duration;
        private int _actualIndex;
        private string _FilePath;
        private bool _IsPlaying;
        private bool _goToPlay;

        /// <summary>
        /// The limits are width 30 for the title and 12 for artist and album, measured by
        /// DisplayWidth.GetWidth, where characters above U+00FF count 2. For example, a title of 20
        /// such characters has width 40, so it keeps 15 characters and gets "..." appended.
        /// </summary>
        public Song(int actualIndex,int num, string title, string artist, string album, string duration, string filePath )
        {
            _actualIndex = actualIndex;
            _Num = num;
            _IsPlaying = false;

            if (DisplayWidth.GetWidth(title) > 30)
            {
                _Title = DisplayWidth.Truncate(title,30) + "...";
            }
            else
            {
                _Title = title;
            }

            if (DisplayWidth.GetWidth(artist) > 12)
            {
                _Artist = DisplayWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }

            if (DisplayWidth.GetWidth(album) > 12)
            {
                _Album = DisplayWidth.Truncate(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }
            // duration must have at least eight characters, because Substring(0, 8) throws
            // ArgumentOutOfRangeException on a shorter string. A longer value such as
            // "00:03:25.1234" is cut to "00:03:25".
            _Duration = duration.Substring(0,8);
            _FilePath = filePath;
        }
        /// <summary>
        /// Sets Num and the initial playing state, leaving ActualIndex at 0.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath )
        {
            _Num = num;
            _IsPlaying = isPlaying;

            if (DisplayWidth.GetWidth(title) > 30)
            {
                _Title = DisplayWidth.Truncate(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }

            if (DisplayWidth.GetWidth(artist) > 12)
            {
                _Artist = DisplayWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }

            if (DisplayWidth.GetWidth(album) > 12)
            {
                _Album = DisplayWidth.Truncate(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }
            _Duration = duration.Substring(0, 8);
            _FilePath = filePath;
        }

        /// <summary>
        /// The only constructor that accepts short durations: a duration of eight characters or
        /// fewer is kept whole. Num and ActualIndex stay 0.
        /// </summary>
        public Song( string title, string artist, string album, string duration, string filePath)
        {
            if (DisplayWidth.GetWidth(title) > 30)
            {
                _Title = DisplayWidth.Truncate(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }

            if (DisplayWidth.GetWidth(artist) > 12)
            {
                _Artist = DisplayWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }

            if (DisplayWidth.GetWidth(album) > 12)
            {
                _Album = DisplayWidth.Truncate(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }
            if (duration.Length > 8)
            {
                _Duration = duration.Substring(0,8);
            }
            else
            {
                _Duration = duration;
            }
            _FilePath = filePath;
            _IsPlaying = false;
        }
        /// <summary>
        /// Same trimming as the first constructor, with Num left at 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            _IsPlaying = false;
            if (DisplayWidth.GetWidth(title) > 30)
            {
                _Title = DisplayWidth.Truncate(title, 30) + "...";
            }
            else
            {
                _Title = title;
            }

            if (DisplayWidth.GetWidth(artist) > 12)
            {
                _Artist = DisplayWidth.Truncate(artist, 12) + "...";
            }
            else
            {
                _Artist = artist;
            }

            if (DisplayWidth.GetWidth(album) > 12)
            {
                _Album = DisplayWidth.Truncate(album, 12) + "...";
            }
            else
            {
                _Album = album;
            }

            _Duration = duration.Substring(0, 8);
            _FilePath = filePath;
            _actualIndex = actualIndex;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; with none, the call does
        /// nothing.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// This setter raises no notification, nor do those of Title, Artist, Album, Duration and
        /// FilePath, so bound views do not refresh when these change after construction. Values set
        /// through them are stored as given, without the width trimming the constructors apply.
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
            get { return _Num; }
            set
            {
                _Num = value;
                OnPropertyChanged("Num");
            }
        }
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
            }
        }
        public string Artist
        {
            get { return _Artist; }
            set
            {
                _Artist = value;
            }
        }
        public string Album
        {
            get { return _Album; }
            set
            {
                _Album = value;
            }
        }
        public string Duration
        {
            get { return _Duration; }
            set
            {
                _Duration = value;
            }
        }

        public event EventHandler PlayChanged;
        /// <summary>
        /// Notifies under the name PlayingImage rather than IsPlaying, so only bindings on
        /// PlayingImage refresh when this changes.
        /// </summary>
        public bool IsPlaying
        {
            get { return _IsPlaying; }
            set
            {
                _IsPlaying = value;
                OnPropertyChanged("PlayingImage");
            }
        }
        /// <summary>
        /// Only a true value raises PlayChanged, and it does so on every such set, even if the
        /// value was already true. A false value is just stored.
        /// </summary>
        public bool GoToPlay
        {
            get { return _goToPlay; }
            set
            {
                _goToPlay = value;
                if (PlayChanged != null)
                {
                    if (value == true)
                        PlayChanged(this, new EventArgs());
                }
            }
        }

        public string FilePath
        {
            get { return _FilePath; }
            set
            {
                _FilePath = value;
            }
        }
    }
}
