/*
 * Models one row of a song list for display. Each constructor shortens title, artist and album to
 * a display width measured by TextWidth (30 units for title, 12 for artist and album) and appends
 * a fixed suffix when it cuts. It then keeps a duration of at most 8 characters and the file path.
 * Num and IsPlaying raise PropertyChanged so bound views refresh, while the other properties store
 * their values silently. Setting GoToPlay to true raises the separate PlayChanged event for
 * whoever subscribed.
 */
using RenraDex;
using RenraDex.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace RenraDex.Keyboard.GD64S
{
    public class Song : INotifyPropertyChanged
    {
        /// <summary>
        /// List number. It stays 0 in the constructors that do not take it.
        /// </summary>
        private int num;
        private string title;
        private string artist;
        private string album;
        private string duration;
        /// <summary>
        /// Set by two of the constructors and through ActualIndex; the others leave it at 0.
        /// Changing it raises no notification.
        /// </summary>
        private int actualIndex;
        private string filePath;
        private bool isPlaying;
        /// <summary>
        /// Last value written through GoToPlay. Only writes of true raise PlayChanged.
        /// </summary>
        private bool goToPlay;
        private PropertyChangedEventHandler propertyChanged;
        private EventHandler playChanged;

        /// <summary>
        /// Width example: a 31-character ASCII title measures 31, which exceeds 30, so it is cut to
        /// its first 30 characters plus the suffix. A title of 16 characters at or above U+0100
        /// measures 32 and is cut to 15 of them. The suffix is added after truncation, so the
        /// stored title can be wider than 30.
        /// </summary>
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            this.actualIndex = actualIndex;
            this.num = num;
            this.isPlaying = false;
            // A null title measures 0, so it is stored as null rather than truncated.
            if (TextWidth.GetWidth(title) > 30)
            {
                this.title = TextWidth.Truncate(title, 30) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.title = title;
            }
            if (TextWidth.GetWidth(artist) > 12)
            {
                this.artist = TextWidth.Truncate(artist, 12) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.artist = artist;
            }
            if (TextWidth.GetWidth(album) > 12)
            {
                this.album = TextWidth.Truncate(album, 12) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.album = album;
            }
            // Substring(0, 8) needs at least 8 characters. A shorter duration such as "3:45"
            // throws ArgumentOutOfRangeException, and a null one throws NullReferenceException.
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }

        /// <summary>
        /// Same trimming as the constructor above, but it takes the initial playing state instead
        /// of actualIndex, which stays 0. The state is written to the field directly, so no
        /// PropertyChanged is raised during construction.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            this.num = num;
            this.isPlaying = isPlaying;
            if (TextWidth.GetWidth(title) > 30)
            {
                this.title = TextWidth.Truncate(title, 30) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.title = title;
            }
            if (TextWidth.GetWidth(artist) > 12)
            {
                this.artist = TextWidth.Truncate(artist, 12) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.artist = artist;
            }
            if (TextWidth.GetWidth(album) > 12)
            {
                this.album = TextWidth.Truncate(album, 12) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }

        /// <summary>
        /// num and actualIndex stay 0 here.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (TextWidth.GetWidth(title) > 30)
            {
                this.title = TextWidth.Truncate(title, 30) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.title = title;
            }
            if (TextWidth.GetWidth(artist) > 12)
            {
                this.artist = TextWidth.Truncate(artist, 12) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.artist = artist;
            }
            if (TextWidth.GetWidth(album) > 12)
            {
                this.album = TextWidth.Truncate(album, 12) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.album = album;
            }
            // This is the only constructor that checks the length before cutting, so a short
            // duration such as "3:45" is kept as it is.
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
        /// Same as the previous constructor plus actualIndex, except that the duration is cut
        /// unconditionally and so must have at least 8 characters.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            this.isPlaying = false;
            if (TextWidth.GetWidth(title) > 30)
            {
                this.title = TextWidth.Truncate(title, 30) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.title = title;
            }
            if (TextWidth.GetWidth(artist) > 12)
            {
                this.artist = TextWidth.Truncate(artist, 12) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.artist = artist;
            }
            if (TextWidth.GetWidth(album) > 12)
            {
                this.album = TextWidth.Truncate(album, 12) + ObfuscatorRuntime.HiddenStrings.Get(0x4efa);
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
            this.actualIndex = actualIndex;
        }

        /// <summary>
        /// Lock-free subscription: a compare-and-swap loop republishes the combined delegate until
        /// no other thread has changed the field in between.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler current = this.propertyChanged;
                do
                {
                    handler2 = current;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Combine(handler2, value);
                    current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler current = this.propertyChanged;
                do
                {
                    handler2 = current;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name if there are subscribers. Being protected
        /// internal virtual, it can be overridden by subclasses to intercept notifications.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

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

        public int Num
        {
            get
            {
                return this.num;
            }
            set
            {
                this.num = value;
                // Num and IsPlaying are the only setters that notify. Title, Artist, Album,
                // Duration, FilePath and ActualIndex do not, so a bound view will not refresh when
                // they change.
                this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(0x4b4c));
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            // Stores the value as given; the 30-unit trimming applies only in the constructors.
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
            // No 8-character cut here, unlike the constructors.
            set
            {
                this.duration = value;
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern as PropertyChanged, kept on its own delegate field.
        /// </summary>
        public event EventHandler PlayChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler current = this.playChanged;
                do
                {
                    handler2 = current;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler>(ref this.playChanged, handler3, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler current = this.playChanged;
                do
                {
                    handler2 = current;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler>(ref this.playChanged, handler3, handler2);
                }
                while (current != handler2);
            }
        }

        public bool IsPlaying
        {
            get
            {
                return this.isPlaying;
            }
            set
            {
                this.isPlaying = value;
                // Raises the notification even when the value did not change.
                this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(0x4976));
            }
        }

        public bool GoToPlay
        {
            get
            {
                return this.goToPlay;
            }
            // Stores the value first, then raises PlayChanged only for true and only when handlers
            // exist. Setting true twice raises it twice, and setting false never does. Handlers
            // run synchronously inside the setter, with this song as sender and empty EventArgs.
            set
            {
                this.goToPlay = value;
                if (this.playChanged != null)
                {
                    if (value)
                    {
                        this.playChanged(this, new EventArgs());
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
