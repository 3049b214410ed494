/*
 * Represents one song row and trims its text for display. Every constructor limits the title to 30
 * width units and the artist and album to 12, cutting with Utf8Text.Substring and appending
 * Resource.str_ellipsis, and it shortens the duration to at most eight characters. Utf8Text
 * measures width from UTF-16 bytes: each code unit counts 1, plus 1 when its high byte is nonzero.
 * Characters up to U+00FF therefore count 1 and others count 2. Only Num and IsPlaying raise
 * PropertyChanged, and GoToPlay raises PlayChanged when set to true.
 */
using System;
using System.Text;
using System.ComponentModel;
using TextHelpers;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class Song : INotifyPropertyChanged
    {
        private int num;
        private String title;
        private String artist;
        private String album;
        private String duration;
        private int actualIndex;
        private String filePath;
        private bool isPlaying;
        private bool goToPlay;

        /// <summary>
        /// Sets ActualIndex and Num, and IsPlaying starts false. The duration must be at least
        /// eight characters long, since Substring(0, 8) throws ArgumentOutOfRangeException
        /// otherwise.
        /// </summary>
        public Song(int actualIndex,int num, String title, String artist, String album, String duration, String filePath)
        {
            this.ActualIndex = actualIndex;
            this.num = num;
            this.IsPlaying = false;


            // A title wider than 30 units is cut to at most 30 and the ellipsis is added; for
            // example, 40 CJK characters (80 units) keep the first 15. A null title measures 0 and
            // is stored as null.
            if (Utf8Text.GetByteCount(title) > 30)
            {
                this.title = Utf8Text.Substring(title, 30) + Resource.str_ellipsis;
            }
            else
            {
                this.title = title;
            }

            if (Utf8Text.GetByteCount(artist) > 12)
            {
                this.artist = Utf8Text.Substring(artist, 12) + Resource.str_ellipsis;
            }
            else
            {
                this.artist = artist;
            }

            if (Utf8Text.GetByteCount(album) > 12)
            {
                this.album = Utf8Text.Substring(album, 12) + Resource.str_ellipsis;
            }
            else
            {
                this.album = album;
            }

            // For example, '01:02:03.45' is stored as '01:02:03'.
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }

        /// <summary>
        /// Trims the same way as the first constructor but takes the playing state directly and
        /// leaves ActualIndex at 0.
        /// </summary>
        public Song(int num, bool isPlaying, String title, String artist, String album, String duration, String filePath)
        {
            this.num = num;
            this.IsPlaying = isPlaying;

            if (Utf8Text.GetByteCount(title) > 30)
            {
                this.title = Utf8Text.Substring(title, 30) + Resource.str_ellipsis;
            }
            else
            {
                this.title = title;
            }

            if (Utf8Text.GetByteCount(artist) > 12)
            {
                this.artist = Utf8Text.Substring(artist, 12) + Resource.str_ellipsis;
            }
            else
            {
                this.artist = artist;
            }

            if (Utf8Text.GetByteCount(album) > 12)
            {
                this.album = Utf8Text.Substring(album, 12) + Resource.str_ellipsis;
            }
            else
            {
                this.album = album;
            }

            this.duration =  duration.Substring(0, 8);
            this.filePath = filePath;
        }

        /// <summary>
        /// Without a number or an index, Num and ActualIndex stay 0. This is the only constructor
        /// that accepts a duration shorter than eight characters.
        /// </summary>
        public Song(String title, String artist, String album, String duration, String filePath)
        {
            if (Utf8Text.GetByteCount(title) > 30)
            {
                this.title = Utf8Text.Substring(title, 30) + Resource.str_ellipsis;
            }
            else
            {
                this.title = title;
            }

            if (Utf8Text.GetByteCount(artist) > 12)
            {
                this.artist = Utf8Text.Substring(artist, 12) + Resource.str_ellipsis;
            }
            else
            {
                this.artist = artist;
            }

            if (Utf8Text.GetByteCount(album) > 12)
            {
                this.album = Utf8Text.Substring(album, 12) + Resource.str_ellipsis;
            }
            else
            {
                this.album = album;
            }

            // A duration of eight characters or fewer, such as '3:25', is kept as given.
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
        /// Trims the same way with the index passed last. Num stays 0, and the duration again needs
        /// at least eight characters.
        /// </summary>
        public Song(String title, String artist, String album, String duration, String filePath, int actualIndex)
        {
            this.isPlaying = false;
            if (Utf8Text.GetByteCount(title) > 30)
            {
                this.title = Utf8Text.Substring(title, 30) + Resource.str_ellipsis;
            }
            else
            {
                this.title = title;
            }

            if (Utf8Text.GetByteCount(artist) > 12)
            {
                this.artist = Utf8Text.Substring(artist, 12) + Resource.str_ellipsis;
            }
            else
            {
                this.artist = artist;
            }

            if (Utf8Text.GetByteCount(album) > 12)
            {
                this.album = Utf8Text.Substring(album, 12) + Resource.str_ellipsis;
            }
            else
            {
                this.album = album;
            }

            this.duration = duration.Substring(0, 8); ;
            this.filePath = filePath;
            this.ActualIndex = actualIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(String propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The ActualIndex, Title, Artist, Album, Duration and FilePath setters store the value
        /// without notifying and without trimming.
        /// </summary>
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
                this.OnPropertyChanged(Resource.str_Num);
            }
        }

        public String Title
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

        public String Artist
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

        public String Album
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

        public String Duration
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
                this.OnPropertyChanged(Resource.str_IsPlaying);
            }
        }

        /// <summary>
        /// Setting true invokes PlayChanged when it has subscribers, and setting true twice raises
        /// the event twice. Setting false only stores the value.
        /// </summary>
        public bool GoToPlay
        {
            get
            {
                return goToPlay;
            }
            set
            {
                this.goToPlay = value;
                if (this.PlayChanged != null)
                {
                    if (value)
                    {
                        this.PlayChanged(this,new EventArgs());
                    }
                }
            }
        }

        public String FilePath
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

namespace TextHelpers
{
    class Utf8Text
    {
        /// <summary>
        /// Counts one for each UTF-16 code unit, via its low byte at an even index, and one more
        /// when the high byte at the following odd index is nonzero. For example, 'ab中' gives 1 + 1
        /// + 2 = 4. null gives 0, and each half of a surrogate pair counts 2.
        /// </summary>
        public static int GetByteCount(String text)
        {
            if (text == null)
            {
                return 0;
            }

            byte[] text_arr = Encoding.Unicode.GetBytes(text);

            int len = 0;
            for (int i = 0; i < text_arr.GetLength(0); i++)
            {
                if (i % 2 == 0)
                {
                    len++;
                }
                else
                {
                    if (text_arr[i] != 0)
                    {
                        len++;
                    }
                }
            }
            return len;
        }

        /// <summary>
        /// Returns the longest prefix whose width, measured as in GetByteCount, does not exceed
        /// index; null gives an empty string.
        /// </summary>
        public static String Substring(String text, int index)
        {
            if (text == null)
            {
                return "";
            }

            byte[] text_arr = Encoding.Unicode.GetBytes(text);

            int len = 0;
            int i = 0;
            // The loop stops once len reaches index, with i just past the byte that reached it.
            for (; i < text_arr.GetLength(0) && len < index; i++)
            {
                if (i % 2 == 0)
                {
                    len++;
                }
                else
                {
                    if (text_arr[i] != 0)
                    {
                        len++;
                    }
                }
            }

            // An odd i means the loop stopped right after a low byte. If that character's high
            // byte is nonzero, the character would take the width past index, so its low byte is
            // dropped; otherwise its zero high byte is included. For 'ab中文' with index 3, the loop
            // stops at i = 5; byte 5 is nonzero, so i becomes 4 and 'ab' is returned. For 'abcd'
            // with index 2, it stops at 3 and i becomes 4, again giving 'ab'.
            if (i % 2 == 1)
            {
                if (text_arr[i] != 0)
                {
                    i--;
                }
                else
                {
                    i++;
                }
            }
            index = i;

            // i is always even here, so GetString decodes whole code units.
            return Encoding.Unicode.GetString(text_arr, 0, i);
        }
    }
}
