/*
 * Represents one track for list display with change notification. Every constructor shortens long
 * title, artist and album texts by display width and keeps only the first 8 characters of a longer
 * duration. Num and IsPlaying raise PropertyChanged, and setting GoToPlay to true raises
 * PlayChanged. The other setters store without notifying and without reapplying the shortening.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TextHelpers;

namespace RenraDex.Keyboard.Pro64
{
    public class Song : INotifyPropertyChanged
    {
        int _Num;
        string _Title, _Artist, _Album, _Duration;
        bool _IsPlaying;
        bool isGoToPlay = false;
        private PropertyChangedEventHandler _propertyChangedEventHandler;

        /// <summary>
        /// Virtual so a subclass can change how notifications go out; a call does nothing while no
        /// handler is subscribed.
        /// </summary>
        protected internal virtual void OnPropertyChanged(String propertyName)
        {
            if (this._propertyChangedEventHandler != null)
                this._propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Left 0 by the constructors that take no actualIndex argument.
        /// </summary>
        int _actualIndex;
        /// <summary>
        /// Sets Num and ActualIndex, with IsPlaying false. Display width comes from DisplayText,
        /// where a code unit of 0x100 or above counts as 2. A title of 16 such characters (width
        /// 32) is therefore cut to 15 (width 30), and the suffix string is appended.
        /// </summary>
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            _actualIndex = actualIndex;
            _Num = num;
            _IsPlaying = false;
            // GetDisplayLength of null is 0, so a null title is stored as null rather than
            // replaced.
            if (DisplayText.GetDisplayLength(title) > 30)
                this._Title = DisplayText.Truncate(title, 30) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Title = title;
            if (DisplayText.GetDisplayLength(artist) > 12)
                this._Artist = DisplayText.Truncate(artist, 12) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Artist = artist;
            if (DisplayText.GetDisplayLength(album) > 12)
                this._Album = DisplayText.Truncate(album, 12) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Album = album;
            // Substring(0, 8) throws ArgumentOutOfRangeException when duration has fewer than 8
            // characters, so callers of this constructor must pass at least 8.
            this._Duration = duration.Substring(0, 8);
            this._FilePath = filePath;
        }

        /// <summary>
        /// Differs from the first constructor by taking the initial IsPlaying value and leaving
        /// ActualIndex 0.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            _Num = num;
            _IsPlaying = isPlaying;
            if (DisplayText.GetDisplayLength(title) > 30)
                this._Title = DisplayText.Truncate(title, 30) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Title = title;
            if (DisplayText.GetDisplayLength(artist) > 12)
                this._Artist = DisplayText.Truncate(artist, 12) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Artist = artist;
            if (DisplayText.GetDisplayLength(album) > 12)
                this._Album = DisplayText.Truncate(album, 12) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Album = album;
            this._Duration = duration.Substring(0, 8);
            this._FilePath = filePath;
        }
        /// <summary>
        /// The only constructor that accepts a short duration. Strings of 8 characters or fewer
        /// are stored as they are, and only longer strings are cut to 8. Num and ActualIndex stay
        /// 0.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (DisplayText.GetDisplayLength(title) > 30)
                this._Title = DisplayText.Truncate(title, 30) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Title = title;
            if (DisplayText.GetDisplayLength(artist) > 12)
                this._Artist = DisplayText.Truncate(artist, 12) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Artist = artist;
            if (DisplayText.GetDisplayLength(album) > 12)
                this._Album = DisplayText.Truncate(album, 12) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Album = album;
            if (duration.Length > 8)
                this._Duration = duration.Substring(0, 8);
            else
                this._Duration = duration;
            this._FilePath = filePath;
            _IsPlaying = false;
        }
        /// <summary>
        /// Sets ActualIndex but leaves Num 0. Like the first two constructors, it needs a duration
        /// of at least 8 characters.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            _IsPlaying = false;
            if (DisplayText.GetDisplayLength(title) > 30)
                this._Title = DisplayText.Truncate(title, 30) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Title = title;
            if (DisplayText.GetDisplayLength(artist) > 12)
                this._Artist = DisplayText.Truncate(artist, 12) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Artist = artist;
            if (DisplayText.GetDisplayLength(album) > 12)
                this._Album = DisplayText.Truncate(album, 12) + ObfuscatorRuntime.HiddenStrings.Get(20218);
            else
                this._Album = album;
            this._Duration = duration.Substring(0, 8);
            this._FilePath = filePath;
            this._actualIndex = actualIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: it builds the combined delegate from a snapshot and publishes it
                // with CompareExchange only if the field still holds that snapshot. Otherwise it
                // retries with the value another thread stored in the meantime.
                PropertyChangedEventHandler propertyChangedEventHandler = this._propertyChangedEventHandler;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref this._propertyChangedEventHandler, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this._propertyChangedEventHandler;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref this._propertyChangedEventHandler, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
        }

        public int ActualIndex
        {
            get { return _actualIndex; }
            set { _actualIndex = value; }
        }

        public int Num
        {
            get { return _Num; }
            set
            {
                _Num = value;
                // Raised on every assignment, even one that leaves the value unchanged, and after
                // the field is stored, so handlers see the new Num.
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(19276));
            }
        }
        /// <summary>
        /// The Title, Artist, Album and Duration setters store the value as given, with no width
        /// shortening and no PropertyChanged, so a bound view won't refresh after they change.
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        public string Artist
        {
            get { return _Artist; }
            set { _Artist = value; }
        }
        public string Album
        {
            get { return _Album; }
            set { _Album = value; }
        }
        public string Duration
        {
            get { return _Duration; }
            set { _Duration = value; }
        }
        private EventHandler _PlayChanged;
        public event EventHandler PlayChanged
        {
            add
            {
                // Same compare-and-retry subscription as PropertyChanged, on the separate
                // PlayChanged field.
                EventHandler eventHandler = this._PlayChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this._PlayChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = this._PlayChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this._PlayChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }
        public bool IsPlaying
        {
            get { return _IsPlaying; }
            set
            {
                _IsPlaying = value;
                // Notifies on every set, even when the value equals the previous one.
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(18806));
            }
        }
        /// <summary>
        /// Setting true raises PlayChanged each time, even if the flag was already true; setting
        /// false only stores the flag. No PropertyChanged is raised for this property, and the flag
        /// is not reset after the event, so assigning true again triggers again.
        /// </summary>
        public bool GoToPlay
        {
            get { return isGoToPlay; }
            set
            {
                isGoToPlay = value;
                // The null check skips the event when no handler is subscribed; the value is
                // stored either way.
                if (_PlayChanged != null)
                {
                    if (value)
                        _PlayChanged(this, new EventArgs());
                }
            }
        }
        private string _FilePath;
        /// <summary>
        /// Kept exactly as passed to the constructor, with no shortening, unlike the display texts.
        /// </summary>
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; }
        }
    }
}
