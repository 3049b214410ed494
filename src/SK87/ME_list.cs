/*
 * Models per-key combination settings for a keyboard grid, and a bindable song entry. A static 6
 * by 17 table supplies a display string for each row and column position. MixEnter owns a 17 by 6
 * grid of ME_Key cells, and a cell may point to an ME_Custom that records a sequence of steps as
 * four parallel arrays indexed by step. ME_CustomStep wraps one step of an ME_Custom for list
 * binding and reads its label from the table through that step's row and column. Song is
 * independent of these and shortens its text fields using the byte measure in TextHelper.
 */
using System.ComponentModel;
using System;

namespace RenraDex.Keyboard.SK87
{
    public class ME_list
    {
        /// <summary>
        /// Indexed as [row, column], with rows 0 to 5 and columns 0 to 16. ME_CustomStep.Name reads
        /// it with a step's row and column bytes, so those must stay inside these bounds or the
        /// lookup throws IndexOutOfRangeException. A position holding an empty string gives an
        /// empty name rather than an error. The strings are fetched once, when the type is first
        /// initialised.
        /// </summary>
        public static readonly string[,] keyStr = new string[6, 17]{
                                                                    {global::Messages.StringTable.Get(19046), "", global::Messages.StringTable.Get(19056), global::Messages.StringTable.Get(19064), global::Messages.StringTable.Get(19072), global::Messages.StringTable.Get(19080), global::Messages.StringTable.Get(19088), global::Messages.StringTable.Get(19096), global::Messages.StringTable.Get(19104), global::Messages.StringTable.Get(19112), global::Messages.StringTable.Get(19120), global::Messages.StringTable.Get(19128), global::Messages.StringTable.Get(19138), global::Messages.StringTable.Get(19148), global::Messages.StringTable.Get(35368), global::Messages.StringTable.Get(19328), global::Messages.StringTable.Get(35378)},
                                                                    {global::Messages.StringTable.Get(19216), global::Messages.StringTable.Get(19222), global::Messages.StringTable.Get(1086), global::Messages.StringTable.Get(19228), global::Messages.StringTable.Get(4806), global::Messages.StringTable.Get(6026), global::Messages.StringTable.Get(19234), global::Messages.StringTable.Get(19240), global::Messages.StringTable.Get(19246), global::Messages.StringTable.Get(19252), global::Messages.StringTable.Get(4800), global::Messages.StringTable.Get(3516), global::Messages.StringTable.Get(19258), global::Messages.StringTable.Get(19264), global::Messages.StringTable.Get(19168), global::Messages.StringTable.Get(19630), global::Messages.StringTable.Get(19190)},
                                                                    {global::Messages.StringTable.Get(19338), global::Messages.StringTable.Get(19348), global::Messages.StringTable.Get(19354), global::Messages.StringTable.Get(19360), global::Messages.StringTable.Get(19366), global::Messages.StringTable.Get(19372), global::Messages.StringTable.Get(19378), global::Messages.StringTable.Get(19384), global::Messages.StringTable.Get(19390), global::Messages.StringTable.Get(19396), global::Messages.StringTable.Get(19402), global::Messages.StringTable.Get(19408), global::Messages.StringTable.Get(19414), global::Messages.StringTable.Get(19420), global::Messages.StringTable.Get(19158), global::Messages.StringTable.Get(19790), global::Messages.StringTable.Get(19178)},
                                                                    {global::Messages.StringTable.Get(19496), global::Messages.StringTable.Get(19508), global::Messages.StringTable.Get(19514), global::Messages.StringTable.Get(19520), global::Messages.StringTable.Get(19526), global::Messages.StringTable.Get(19532), global::Messages.StringTable.Get(19538), global::Messages.StringTable.Get(19544), global::Messages.StringTable.Get(19550), global::Messages.StringTable.Get(19556), global::Messages.StringTable.Get(19562), global::Messages.StringTable.Get(19568), "", global::Messages.StringTable.Get(19574), "", "", ""},
                                                                    {global::Messages.StringTable.Get(19642), "", global::Messages.StringTable.Get(19660), global::Messages.StringTable.Get(19666), global::Messages.StringTable.Get(19672), global::Messages.StringTable.Get(19678), global::Messages.StringTable.Get(19684), global::Messages.StringTable.Get(19690), global::Messages.StringTable.Get(19696), global::Messages.StringTable.Get(19702), global::Messages.StringTable.Get(17728), global::Messages.StringTable.Get(19708), "", global::Messages.StringTable.Get(19714), "", global::Messages.StringTable.Get(19732), ""},
                                                                    {global::Messages.StringTable.Get(19800), global::Messages.StringTable.Get(19816), global::Messages.StringTable.Get(19830), "", "", "", global::Messages.StringTable.Get(19844), "", "", "", global::Messages.StringTable.Get(19858), global::Messages.StringTable.Get(19888), global::Messages.StringTable.Get(19942), global::Messages.StringTable.Get(19872), global::Messages.StringTable.Get(19896), global::Messages.StringTable.Get(19902), global::Messages.StringTable.Get(19908)}};
    }

    #region 组合键功能相关
    /// <summary>
    /// 滚动下列当前状态值
    /// </summary>
    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte Red;
        public byte Green;
        public byte Blue;
    }
    /// <summary>
    /// 自定义参数
    /// </summary>
    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;
        public byte isMulti;
        /// <summary>
        /// 是否循环
        /// </summary>
        public byte isRoll;
        /// <summary>
        /// 记录当前步骤
        /// </summary>
        public ushort step;
        /// <summary>
        /// 循环延时
        /// </summary>
        public uint rollDelay;
        /// <summary>
        /// 每一步骤循环延时,一个步骤的是按键的按下与松开的延时，以前面的延时为依据
        /// </summary> 
        public uint[] delay;
        /// <summary>
        /// 每步骤横坐标
        /// </summary>
        public byte[] col;
        /// <summary>
        /// 每步骤纵坐标
        /// </summary>
        public byte[] row;
        /// <summary>
        /// 每步骤为按下或松开
        /// </summary>
        public byte[] status;
        /// <summary>
        /// 组合键中按下键的个数
        /// </summary>
        public int downCnt;
        /// <summary>
        /// 组合键中松开键的个数
        /// </summary>
        public int upCnt;

        /// <summary>
        /// Allocates the four per-step arrays with one zeroed slot per step, so index i in delay,
        /// col, row and status describes the same step. The step field itself is not assigned here.
        /// Clone decides whether to copy the arrays from that field, not from the array lengths.
        /// </summary>
        public ME_Custom(ushort step)
        {
            this.delay = new uint[step];
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];
        }
        /// <summary>
        /// Leaves all four arrays null, which is the same state Clone produces for a step count of
        /// zero.
        /// </summary>
        public ME_Custom()
        {

        }
        /// <summary>
        /// Produces an independent copy. Scalar fields are copied directly, and each array is
        /// duplicated with Array.Clone; for these value-type arrays, edits to the copy do not reach
        /// the original. Arrays are copied only when step is above zero. With step at zero, the
        /// copy's arrays stay null even if the source has arrays.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom newObj = new ME_Custom();
            newObj.isMulti = this.isMulti;
            newObj.isRoll = this.isRoll;
            newObj.rollDelay = this.rollDelay;
            newObj.step = this.step;
            newObj.downCnt = this.downCnt;
            newObj.upCnt = this.upCnt;
            if (this.step > 0)
            {
                newObj.delay = (uint[])this.delay.Clone();
                newObj.col = (byte[])this.col.Clone();
                newObj.row = (byte[])this.row.Clone();
                newObj.status = (byte[])this.status.Clone();
            }
            return newObj;
        }
    }
    /// <summary>
    /// One MixEnter cell, the class form of ME_KeyStruct.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        /// <summary>
        /// May be null, because MixEnter's constructor creates the ME_Key cells but not this
        /// object.
        /// </summary>
        public ME_Custom custom;
    }

    /// <summary>
    /// 顾名思义，一个键盘的所有键最多
    /// 可以用到的结构是17＊6的，这里用
    /// 二维数组保存！
    /// </summary>
    [Serializable]
    public class MixEnter
    {
        public uint allStep;
        /// <summary>
        /// 以下是全键盘自定义参数
        /// </summary>
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;

        /// <summary>
        /// 17行横向，6行竖向
        /// </summary>
        public ME_Key[,] key;
        public MixEnter()
        {
            // The grid is [column, row], 17 by 6, which is the transpose of the [row, column]
            // layout of ME_list.keyStr. Code moving between the two must swap the indices.
            key = new ME_Key[17, 6];
          
            // Fills every cell, so after construction no key entry is null and each starts with
            // all-zero fields.
            for(int i = 0; i < 17; i ++)
            {
                for (int j = 0; j < 6; j++)
                {
                    key[i, j] = new ME_Key();
                }
            }
            
        }
    }
    /// <summary>
    /// 在软件界面绑定，每增加一步，此参数用来表示一个value
    /// </summary>
    public class ME_CustomStep : INotifyPropertyChanged
    {
        /// <summary>
        /// One-based position shown in the list, set to curstep + 1 in the constructor. Changing it
        /// does not raise PropertyChanged.
        /// </summary>
        public int Step { get; set; }
        /// <summary>
        /// Computed on each read from the wrapped ME_Custom, so it reflects later edits to that
        /// step's row or column; for example, row 1 and column 2 return keyStr[1, 2]. No change
        /// notification is raised when those bytes change.
        /// </summary>
        public string Name { get { return ME_list.keyStr[pk.row[curstep], pk.col[curstep]]; } }
        /// <summary>
        /// A status byte of 1 selects the first string; any other value, including 0, selects the
        /// second.
        /// </summary>
        public string Status { get { if (pk.status[curstep] == 1) return global::Messages.StringTable.Get(20174); else return global::Messages.StringTable.Get(20184); } }
        private string delay;
        /// <summary>
        /// Unlike Name and Status, this is a stored string snapshot taken at construction, so later
        /// edits to pk.delay do not update it. Setting it raises PropertyChanged.
        /// </summary>
        public string Interval { get => delay; set { delay = value; this.RaisePropertyChanged(global::Messages.StringTable.Get(20198)); } }
        /// <summary>
        /// Held by reference, not copied, so this wrapper and the ME_Custom it came from share the
        /// same arrays. curstep must stay below their length.
        /// </summary>
        private ME_Custom pk;
        private int curstep;
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay)
        {
            this.pk = pk;
            this.curstep = curstep;
            this.Step = curstep + 1;
            // When delays are cumulative, the interval shown is the gap from the previous step.
            // For delay {100, 250, 400}, step index 2 shows 400 - 250 = 150, and index 0 shows its
            // own value, 100. Without isSumDelay, each step shows its stored delay unchanged.
            if (isSumDelay == true)
            {
                if (curstep > 0)
                {
                    // The subtraction is on uint. If this delay is smaller than the previous one,
                    // it wraps to a large value in an unchecked context instead of going negative.
                    this.Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
                }
                else
                {
                    this.Interval = pk.delay[curstep].ToString();
                }
            }
            else
            {
                this.Interval = pk.delay[curstep].ToString();
            }
        }
       
        public event PropertyChangedEventHandler PropertyChanged;
        internal void RaisePropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached, so setting Interval inside the constructor
            // has no visible effect.
            if (this.PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #endregion

    /// <summary>
    /// A song row for a bindable list. The four constructors differ only in which of num,
    /// actualIndex and isPlaying they set, and fields they skip keep their default of 0 or false.
    /// Each constructor shortens a title over 30 units, and an artist or album over 12 units, as
    /// counted by TextHelper.GetByteLength.
    /// </summary>
    public class Song : INotifyPropertyChanged
    {
        private int num;
        private string title;
        private string artist;
        private string album;
        private string duration;
        private int actualIndex;
        private string filePath;
        private bool isPlaying;
        private bool isGoToPlay;

        public Song(int actualIndex, int num, string title, string artist, string album, string duration, string filePath)
        {
            this.actualIndex = actualIndex;
            this.num = num;
            isPlaying = false;
            // A title measuring over 30 units is cut to at most 30 by SubstringByBytes and given a
            // suffix string; for example, 20 CJK characters measure 40 and 15 of them are kept. A
            // null title measures 0 and is stored as null. The same rule, with a limit of 12,
            // applies to artist and album below.
            if (TextUtils.TextHelper.GetByteLength(title) > 30)
            {
               
                this.title = TextUtils.TextHelper.SubstringByBytes(title, 30) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.title = title;
            }
            if (TextUtils.TextHelper.GetByteLength(artist) > 12)
            {
               
                this.artist = TextUtils.TextHelper.SubstringByBytes(artist, 12) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.artist = artist;
            }
            if (TextUtils.TextHelper.GetByteLength(album) > 12)
            {
               
                this.album = TextUtils.TextHelper.SubstringByBytes(album, 12) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.album = album;
            }
            // Substring(0, 8) throws ArgumentOutOfRangeException when duration is shorter than 8
            // characters and NullReferenceException when it is null. Longer values keep only their
            // first 8 characters.
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }

        /// <summary>
        /// Takes isPlaying from the caller, while actualIndex stays 0.
        /// </summary>
        public Song(int num, bool isPlaying, string title, string artist, string album, string duration, string filePath)
        {
            this.num = num;
            this.isPlaying = isPlaying;
            if (TextUtils.TextHelper.GetByteLength(title) > 30)
            {

                this.title = TextUtils.TextHelper.SubstringByBytes(title, 30) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.title = title;
            }
            if (TextUtils.TextHelper.GetByteLength(artist) > 12)
            {

                this.artist = TextUtils.TextHelper.SubstringByBytes(artist, 12) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.artist = artist;
            }
            if (TextUtils.TextHelper.GetByteLength(album) > 12)
            {

                this.album = TextUtils.TextHelper.SubstringByBytes(album, 12) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
        }

        public Song(string title, string artist, string album, string duration, string filePath)
        {
            if (TextUtils.TextHelper.GetByteLength(title) > 30)
            {

                this.title = TextUtils.TextHelper.SubstringByBytes(title, 30) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.title = title;
            }
            if (TextUtils.TextHelper.GetByteLength(artist) > 12)
            {

                this.artist = TextUtils.TextHelper.SubstringByBytes(artist, 12) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.artist = artist;
            }
            if (TextUtils.TextHelper.GetByteLength(album) > 12)
            {

                this.album = TextUtils.TextHelper.SubstringByBytes(album, 12) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.album = album;
            }
            // Only this constructor checks the length first, so a shorter duration is kept whole
            // instead of throwing.
            if (duration.Length >= 8)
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
        /// Records actualIndex while num stays 0, and cuts the duration without a length check.
        /// </summary>
        public Song(string title, string artist, string album, string duration, string filePath, int actualIndex)
        {
            isPlaying = false;
            if (TextUtils.TextHelper.GetByteLength(title) > 30)
            {

                this.title = TextUtils.TextHelper.SubstringByBytes(title, 30) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.title = title;
            }
            if (TextUtils.TextHelper.GetByteLength(artist) > 12)
            {

                this.artist = TextUtils.TextHelper.SubstringByBytes(artist, 12) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.artist = artist;
            }
            if (TextUtils.TextHelper.GetByteLength(album) > 12)
            {

                this.album = TextUtils.TextHelper.SubstringByBytes(album, 12) + global::Messages.StringTable.Get(20218);
            }
            else
            {
                this.album = album;
            }
            this.duration = duration.Substring(0, 8);
            this.filePath = filePath;
            this.actualIndex = actualIndex;

        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Of the setters, only Num and IsPlaying raise PropertyChanged. A bound view is not told
        /// about changes made through this one or through Title, Artist, Album, Duration or
        /// FilePath.
        /// </summary>
        public int ActualIndex
        {
            get { return this.actualIndex; }
            set
            {
                actualIndex = value;
            }
        }
        public int Num
        {
            get { return this.num; }
            set
            {
               
                num = value;
                OnPropertyChanged(global::Messages.StringTable.Get(19276));
            }
        }
        public string Title
        {
            get { return this.title; }
            set
            {
                // Stored as given; the length limits applied by the constructors are not applied
                // here.
                title = value;
            }
        }
        public string Artist
        {
            get { return this.artist; }
            set
            {
                artist = value;
            }
        }
        public string Album
        {
            get { return this.album; }
            set
            {
                album = value;
            }
        }
        public string Duration
        {
            get { return this.duration; }
            set
            {
                duration = value;
            }
        }
        public event EventHandler PlayChanged;
        public bool IsPlaying
        {
            get { return this.isPlaying; }
            set
            {
                isPlaying = value;
                OnPropertyChanged(global::Messages.StringTable.Get(18806));
            }
        }

        public bool GoToPlay
        {
            get { return this.isGoToPlay; }
            set
            {

                isGoToPlay = value;
                // Every value is stored, but PlayChanged fires only when the new value is true and
                // a handler is attached. Setting true twice fires twice, setting false fires
                // nothing, and no PropertyChanged is raised.
                if (this.PlayChanged != null)
                {
                    if (value == true)
                    {
                        PlayChanged(this, new EventArgs());
                    }
                }
            }
        }
        public string FilePath
        {
            get { return this.filePath; }
            set
            {
                filePath = value;
            }
        }
    }
}
