/*
 * Holds the data for key-sequence macros on a 5-row by 15-column key layout, plus a playlist song
 * record. ME_Custom stores a macro as parallel per-step arrays of delay, row, column and up/down
 * status. ME_CustomStep wraps one index of such a macro so a bound view can show its key label
 * from keyStr, its direction and its interval. MixEnter holds whole-board colour settings and a
 * grid of per-key objects. Song shortens title, artist and album to a display width measured by
 * TextWidthHelper and raises change notifications for its list number and playing flag.
 */
using System;
using RenraDex.Common;

namespace RenraDex.Keyboard.Mon65
{
    public class ME_list
    {
        public ME_list()
        {

        }

        /// <summary>
        /// Indexed [row, column] with five rows of fifteen labels, and empty strings where a slot
        /// has no key; ME_CustomStep.Name reads it with a step's row and col, so those values must
        /// stay within 0..4 and 0..14.
        /// </summary>
        public static readonly string[,] keyStr = new string[,]{
            {"`", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", "=", "Backspace", "PGUP" },
            {"Tab", "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P", "[", "]", "\\", "PGDN" },
            {"Caps Lk", "A", "S","D", "F", "G","H", "J", "K", "L", ";","'", "", "Enter", "HOME" },
            {"Shift", "", "Z", "X", "C", "V", "B","N", "M", ",",".", "/","Shift","Up","FN"},
            {"Ctrl", "Win", "Alt", "", "", "", "Space", "", "", "Alt","FN","Ctrl", "Left", "Down","Right"},
            };





    }

    public class ME_Normal
    {

        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;
        public byte isMulti;
        public byte isRoll;
        /// <summary>
        /// Number of entries in the per-step arrays; Clone copies the arrays only when this is
        /// above zero.
        /// </summary>
        public UInt16 step;
        public UInt32 rollDelay;
        public UInt32[] delay;      // The delay after this step (ms)
        public byte[] col;          // row and col will be the row & col
        public byte[] row;
        public byte[] status;        //  0: will be up;        1:  will be down
        public int downCnt;
        public int upCnt;
        /// <param name="step">How many steps for this setting</param>
        public ME_Custom(UInt16 step)
        {
            // Allocates the four parallel arrays at the same length, so index i of each array
            // describes the same step.
            delay = new UInt32[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }
        public ME_Custom()
        {
        }
        /// <summary>
        /// Builds an independent copy: the arrays hold value types, so Array.Clone gives separate
        /// storage and edits to the copy leave the source unchanged. When step is 0 the copy's
        /// arrays stay null.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom me = new ME_Custom();
            me.isMulti = isMulti;
            me.isRoll = isRoll;
            me.rollDelay = rollDelay;
            me.step = step;
            if (step > 0)
            {
                me.delay = (UInt32[])delay.Clone();
                me.col = (byte[])col.Clone();
                me.row = (byte[])row.Clone();
                me.status = (byte[])status.Clone();
            }
            return me;
        }

    }
    [Serializable]
    public class MixEnter
    {
        public UInt32 allStep;          // how many keys are defined
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        public ME_Key[,] key;
        public MixEnter()
        {
            // The first dimension is 15 and the second 5, the reverse of keyStr's 5 by 15 shape;
            // every cell gets its own new ME_Key, so no slot is null after construction.
            key = new ME_Key[15, 5];
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    key[i, j] = new ME_Key();
                }
            }
        }
    }
    /// <summary>
    /// Holds a reference to the macro rather than a copy, so Name and Status read the live arrays
    /// on every get.
    /// </summary>
    public class ME_CustomStep : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        private ME_Custom m_Custom;
        private int m_Index;
        private int m_Step;
        private string m_Interval;

        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            m_Custom = pk;
            m_Index = curstep;
            // Step is one-based for display, so index 0 shows as step 1.
            Step = m_Index + 1;
            // With isSumDelay the stored delays are running totals, and the interval is this
            // step's total minus the previous one: for delays {100, 250, 400} and curstep 2 this
            // gives 150, while step 0 shows 100. The subtraction is on UInt32, so the totals must
            // not decrease from one step to the next.
            if (isSumDelay)
            {
                if (curstep > 0)
                {
                    Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                }
                else
                {
                    Interval = pk.delay[curstep].ToString();
                }
            }
            else
            {
                Interval = pk.delay[curstep].ToString();
            }
        }
        public int Step { get { return m_Step; } set { m_Step = value; } }
        public string Name
        {
            get
            {
                return ME_list.keyStr[m_Custom.row[m_Index], m_Custom.col[m_Index]];
            }
        }
        public string Status
        {
            get
            {
                // Only a status of 1 reads as Down; 0 and any other value read as Up.
                if (m_Custom.status[m_Index] == 1)
                    return "Down";
                else
                    return "Up";
            }
        }
        /// <summary>
        /// Only Interval raises PropertyChanged here, so a bound view sees edits to it but not
        /// edits to Step.
        /// </summary>
        public string Interval { get { return m_Interval; } set { m_Interval = value; OnPropertyChanged("Interval"); } }

    }


    /// <summary>
    /// The four constructors differ in which of list number, actual index and playing flag they
    /// set; all of them cut the title to display width 30 and the artist and album to 12.
    /// </summary>
    public class Song : System.ComponentModel.INotifyPropertyChanged
    {
        private int m_Num;																//列表序号
        private string m_Title;															//歌名
        private string m_Artist;															//艺术家
        private string m_Album;															//专辑
        private string m_Duration;														//持续时间
        private int m_ActualIndex;														//真正的序号
        private string m_FilePath;														//绝对路径
        private bool m_IsPlaying;														//正在播放标记
        private bool m_GoToPlay;	//转到播放标记
        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            m_ActualIndex = actualIndex;
            m_Num = num;
            m_IsPlaying = false;

            // Display width counts characters with a non-zero high byte as 2, so a title of 20
            // such characters measures 40, is cut to 15 of them, and then gets "..." added; the
            // suffix is not counted toward the 30.
            if (TextWidthHelper.GetDisplayLength(title) > 30)
            {
                m_Title = TextWidthHelper.SubStringByDisplayLength(title, 30) + "...";
            }
            else
            {
                m_Title = title;
            }
            if (TextWidthHelper.GetDisplayLength(artist) > 12)
            {
                m_Artist = TextWidthHelper.SubStringByDisplayLength(artist, 12) + "...";
            }
            else
            {
                m_Artist = artist;
            }
            if (TextWidthHelper.GetDisplayLength(album) > 12)
            {
                m_Album = TextWidthHelper.SubStringByDisplayLength(album, 12) + "...";
            }
            else
            {
                m_Album = album;
            }
            // Requires a duration of at least 8 characters; a shorter string makes Substring throw
            // ArgumentOutOfRangeException.
            m_Duration = duration.Substring(0, 8);
            m_FilePath = filePath;
        }
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            m_Num = num;
            m_IsPlaying = isPlaying;

            if (TextWidthHelper.GetDisplayLength(title) > 30)
            {
                m_Title = TextWidthHelper.SubStringByDisplayLength(title, 30) + "...";
            }
            else
            {
                m_Title = title;
            }
            if (TextWidthHelper.GetDisplayLength(artist) > 12)
            {
                m_Artist = TextWidthHelper.SubStringByDisplayLength(artist, 12) + "...";
            }
            else
            {
                m_Artist = artist;
            }
            if (TextWidthHelper.GetDisplayLength(album) > 12)
            {
                m_Album = TextWidthHelper.SubStringByDisplayLength(album, 12) + "...";
            }
            else
            {
                m_Album = album;
            }
            m_Duration = duration.Substring(0, 8);
            m_FilePath = filePath;
        }
        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (TextWidthHelper.GetDisplayLength(title) > 30)
            {
                m_Title = TextWidthHelper.SubStringByDisplayLength(title, 30) + "...";
            }
            else
            {
                m_Title = title;
            }
            if (TextWidthHelper.GetDisplayLength(artist) > 12)
            {
                m_Artist = TextWidthHelper.SubStringByDisplayLength(artist, 12) + "...";
            }
            else
            {
                m_Artist = artist;
            }
            if (TextWidthHelper.GetDisplayLength(album) > 12)
            {
                m_Album = TextWidthHelper.SubStringByDisplayLength(album, 12) + "...";
            }
            else
            {
                m_Album = album;
            }
            // This constructor alone accepts a duration shorter than 8 characters and keeps it
            // whole.
            if (duration.Length > 8)
            {
                m_Duration = duration.Substring(0, 8);
            }
            else
            {
                m_Duration = duration;
            }
            m_FilePath = filePath;
            m_IsPlaying = false;
        }
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            m_IsPlaying = false;
            if (TextWidthHelper.GetDisplayLength(title) > 30)
            {
                m_Title = TextWidthHelper.SubStringByDisplayLength(title, 30) + "...";
            }
            else
            {
                m_Title = title;
            }
            if (TextWidthHelper.GetDisplayLength(artist) > 12)
            {
                m_Artist = TextWidthHelper.SubStringByDisplayLength(artist, 12) + "...";
            }
            else
            {
                m_Artist = artist;
            }
            if (TextWidthHelper.GetDisplayLength(album) > 12)
            {
                m_Album = TextWidthHelper.SubStringByDisplayLength(album, 12) + "...";
            }
            else
            {
                m_Album = album;
            }
            m_Duration = duration.Substring(0, 8);
            m_FilePath = filePath;
            m_ActualIndex = actualIndex;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(System.String propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public int ActualIndex { get { return m_ActualIndex; } set { m_ActualIndex = value; } }
        /// <summary>
        /// Num and IsPlaying notify on change; the text properties and ActualIndex do not, so
        /// setting them after binding does not refresh the view.
        /// </summary>
        public int Num { get { return m_Num; } set { m_Num = value; OnPropertyChanged("Num"); } }
        public string Title { get { return m_Title; } set { m_Title = value; } }
        public string Artist { get { return m_Artist; } set { m_Artist = value; } }
        public string Album { get { return m_Album; } set { m_Album = value; } }
        public string Duration { get { return m_Duration; } set { m_Duration = value; } }
        public event EventHandler PlayChanged;
        public bool IsPlaying { get { return m_IsPlaying; } set { m_IsPlaying = value; OnPropertyChanged("IsPlaying"); } }
        /// <summary>
        /// Setting true raises PlayChanged when there is a subscriber, even if the flag was already
        /// true; setting false only stores the flag.
        /// </summary>
        public bool GoToPlay
        {
            get { return m_GoToPlay; }
            set
            {
                m_GoToPlay = value;
                if (PlayChanged != null)
                {
                    if (value == true)
                    {
                        PlayChanged(this, new EventArgs());
                    }
                }
            }
        }
        public string FilePath { get { return m_FilePath; } set { m_FilePath = value; } }       //绝对路径
    }
}
