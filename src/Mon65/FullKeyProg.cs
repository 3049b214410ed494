/*
 * Data classes hold the programming of every key on the device. FullKeyProg is a 5×15 matrix of
 * Key entries, and each Key carries a mode and lock byte plus optional modifier, macro and media
 * settings. A macro (ProgKey) keeps its steps as parallel arrays, where index i of every array
 * describes step i. Each Clone method returns a copy independent of its source. ProgStep wraps a
 * shared ProgKey and one step index so a bound view can show that step and edit its interval in
 * place.
 */
using System;

namespace RenraDex.Keyboard.Mon65
{
    #region Full Key Prog Struct

    /// <summary>
    /// 修饰键类
    /// </summary>
    [Serializable]
    public class ModKey
    {
        /// <summary>按键类型: 0=键盘, 1=鼠标</summary>
        public byte type;
        /// <summary>按键列索引 (0-20)</summary>
        public byte keyCol;
        /// <summary>按键行索引 (0-5)</summary>
        public byte keyRow;
        /// <summary>鼠标按键状态位掩码</summary>
        public byte mouseButton;
        /// <summary>鼠标 X 坐标</summary>
        public ushort mouseX;
        /// <summary>鼠标 Y 坐标</summary>
        public ushort mouseY;
        /// <summary>滚轮方向</summary>
        public byte mouseWheel;
        /// <summary>按键模式</summary>
        public byte mode;
        /// <summary>按键与下一动作之间的延时 (ms)</summary>
        public ushort interval; // （ms）/距按键下一动作的延时

        /// <summary>创建深拷贝</summary>
        /// <returns>ModKey 克隆副本</returns>
        public ModKey Clone()
        {
            // All nine fields are value types, so the copy shares no state with the original.
            return new ModKey
            {
                type = this.type,
                keyCol = this.keyCol,
                keyRow = this.keyRow,
                mouseButton = this.mouseButton,
                mouseX = this.mouseX,
                mouseY = this.mouseY,
                mouseWheel = this.mouseWheel,
                mode = this.mode,
                interval = this.interval
            };
        }
    }
    /// <summary>
    /// 程序类
    /// 最大步骤：600步
    /// </summary>
    [Serializable]
    public class ProgKey
    {
        /// <summary>最大宏步数</summary>
        public const int MAX_PROG_STEP = 600;
        /// <summary>宏步骤总数</summary>
        public UInt16 step;
        /// <summary>是否反复执行</summary>
        public byte isRoll;
        /// <summary>宏循环间延时 (ms)</summary>
        public UInt16 rollDelay;  // （ms）/多次执行（循环）的延时

        /// <summary>按键步骤间的延时数组</summary>
        public UInt32[] interval;
        /// <summary>按键类型数组: 0=键盘, 1=鼠标</summary>
        public byte[] type;
        /// <summary>每步的按键列索引</summary>
        public byte[] keyCol;
        /// <summary>每步的按键行索引</summary>
        public byte[] keyRow;
        /// <summary>每步的鼠标按键掩码</summary>
        public byte[] mouseButton;
        /// <summary>每步的动作状态</summary>
        public byte[] status;

        /// <summary>上升计数</summary>
        public int upCnt;
        /// <summary>下降计数</summary>
        public int downCnt;

        /// <summary>用指定步骤容量初始化</summary>
        /// <param name="step">为数组分配的步骤数量</param>
        public ProgKey(UInt16 step)
        {
            // All six arrays get the same length, which keeps them parallel. This constructor
            // leaves the step field at 0.
            interval = new UInt32[step];
            type = new byte[step];
            keyCol = new byte[step];
            keyRow = new byte[step];
            mouseButton = new byte[step];
            status = new byte[step];
        }

        /// <summary>默认构造函数</summary>
        public ProgKey() { }

        /// <summary>创建深拷贝</summary>
        /// <returns>ProgKey 克隆副本</returns>
        public ProgKey Clone()
        {
            // The default constructor allocates no arrays, so the copy's arrays stay null unless
            // they are copied below.
            ProgKey pk = new ProgKey();
            pk.step = this.step;
            pk.isRoll = this.isRoll;
            pk.rollDelay = this.rollDelay;
            // Arrays are copied only when step > 0. With step 0 the copy has null arrays even if
            // the source had them. Array.Clone copies the full array length, not just the first
            // step entries. For step = 3 on arrays of 600, all 600 entries of each array are
            // copied.
            if (this.step > 0)
            {
                pk.interval = (UInt32[])this.interval.Clone();
                pk.type = (byte[])this.type.Clone();
                pk.keyCol = (byte[])this.keyCol.Clone();
                pk.keyRow = (byte[])this.keyRow.Clone();
                pk.mouseButton = (byte[])this.mouseButton.Clone();
                pk.status = (byte[])this.status.Clone();
            }
            return pk;
        }
    }
    /// <summary>
    /// 媒体类
    /// </summary>
    [Serializable]
    public class MediaKey
    {
        /// <summary>媒体键数组索引</summary>
        public byte index;
        /// <summary>媒体键数据</summary>
        public byte data;
        /// <summary>是否需要按键松开清除</summary>
        public byte is_up_clear;

        /// <summary>创建深拷贝</summary>
        /// <returns>MediaKey 克隆副本</returns>
        public MediaKey Clone()
        {
            // All three fields are bytes, so the copy is fully independent.
            return new MediaKey
            {
                index = this.index,
                data = this.data,
                is_up_clear = this.is_up_clear
            };
        }
    }

    /// <summary>
    /// 按键类
    /// </summary>
    [Serializable]
    public class Key
    {
        /// <summary>按键模式</summary>
        public byte mode;
        /// <summary>是否锁定此按键配置</summary>
        public byte locked;
        /// <summary>修饰键配置</summary>
        public ModKey mod;
        /// <summary>宏程序配置</summary>
        public ProgKey prog;
        /// <summary>多媒体按键配置</summary>
        public MediaKey media;
    }

    /// <summary>
    /// 完整按键编程配置结构体
    /// 包含设备所有按键的编程信息
    /// </summary>
    [Serializable]
    public class FullKeyProg
    {
        /// <summary>所有按键编程步骤的总和</summary>
        public UInt32 allStep;
        /// <summary>按键矩阵配置数组 [行, 列]</summary>
        public Key[,] key = new Key[5, 15];
        /// <summary>构造函数 - 初始化所有按键为空白状态</summary>
        public FullKeyProg()
        {
            // 初始化每个元素
            for (int i = 0; i < 5; i++)
            {
                // This fills all 75 cells with a fresh Key. Each Key's mod, prog and media remain
                // null.
                for (int j = 0; j < 15; j++)
                {
                    key[i, j] = new Key();
                }
            }
        }
    }

    /// <summary>
    /// Presents one macro step of a ProgKey as a row for data binding.
    /// </summary>
    public class ProgStep : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// This is a shared reference, not a copy, so the Interval setter writes straight into the
        /// caller's ProgKey arrays.
        /// </summary>
        private ProgKey progkey;
        /// <summary>
        /// Zero-based index into the ProgKey arrays.
        /// </summary>
        private int curstep;
        /// <summary>
        /// One-based number shown to the user.
        /// </summary>
        int step;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string propName)
        {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>用宏数据和当前步骤索引创建新的宏步骤</summary>
        /// <param name="pk">包含宏数据的 ProgKey</param>
        /// <param name="curstep">此步骤在程序中的索引</param>
        public ProgStep(ProgKey pk, int curstep)
        {
            this.progkey = pk;
            this.curstep = curstep;
            // For curstep 0, Step is 1.
            Step = curstep + 1;
        }


        /// <summary>获取或设置宏程序中的步骤号</summary>
        public int Step { get { return step; } set { step = value; } }

        /// <summary>获取当前步骤的按键名称（用于显示）</summary>
        public string Name
        {
            get
            {
                // Type 0 looks up keyStr by row and column, and type 1 looks up mouseStr by
                // mouseButton. Any other type throws. Indices outside keyStr's 6×21 or mouseStr's
                // 11 entries throw IndexOutOfRangeException.
                if (progkey.type[curstep] == 0)
                {
                    return KeyList.keyStr[progkey.keyRow[curstep], progkey.keyCol[curstep]];
                }
                else if (progkey.type[curstep] == 1)
                {
                    return KeyList.mouseStr[progkey.mouseButton[curstep]];
                }
                else
                    throw new Exception(Messages.StringTable.Get(20134));
            }
        }

        /// <summary>获取当前步骤的动作状态（用于显示）</summary>
        public string Status
        {
            get
            {
                // A status of 1 selects one label, and every other value selects the other.
                if (progkey.status[curstep] == 1) return Messages.StringTable.Get(20174);
                return Messages.StringTable.Get(20184);
            }
        }

        /// <summary>获取或设置当前步骤后的间隔时间（以字符串表示的毫秒数）</summary>
        public string Interval
        {
            get { return  progkey.interval[curstep].ToString(); }
            set 
            { 
                 // Convert.ToUInt16 limits input to 0–65535 even though the field is UInt32.
                 // Non-numeric text throws FormatException, out-of-range text throws
                 // OverflowException, and null yields 0. On any throw, nothing is stored or
                 // notified.
                 progkey.interval[curstep] = Convert.ToUInt16(value);
                 // The notified property name comes from the string table, not a literal.
                 OnPropertyChanged(Messages.StringTable.Get(20198));
            }
        }
    }
    #endregion Full Key Prog Struct
}
