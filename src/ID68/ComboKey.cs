/*
 * Describes one trigger-to-action combination slot and turns it into short display strings. The
 * trigger is a five-row bitmask array, and mode picks whether mod, media or prog supplies the
 * action. TrigText and CMDText map these through KeyList tables into names joined by '+' and cut
 * to 12 characters. Index and IsActived raise PropertyChanged when set, while writes to the public
 * fields raise nothing. ComboKeyProg holds 32 such slots, each created empty.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.ID68
{
    [Serializable]//序列化标记
    public class ComboKey//Key
    {
        /// <summary>
        /// Read and written through IsActived, which treats any nonzero value as active; writing
        /// the field directly raises no change event.
        /// </summary>
        public byte is_actived;//按键是否已激活，0不激活，1激活
        public byte isComboMode;//true组合键模式，false程序模式
        public int index;//第几组
        /// <summary>
        /// Holds one uint per row; TrigText and IsUsed read indexes 0 to 4, so an array given to
        /// the parameterized constructor needs at least five elements.
        /// </summary>
        public uint[] trig_key;//触发按键（5*15个按键的BIT位）
        public KEY_MODE mode;//全局执行命令模式

        public ModKey mod;//声明全局执行命令模式下的按键信息
        public ProgKey prog;//声明全局执行命令模式下的程序结构体信息
        public MediaKey media;//声明全局执行命令模式下的媒体按键信息

        /// <summary>
        /// Only trig_key is allocated here; mod, prog and media stay null until assigned, and Clone
        /// keeps a null one null.
        /// </summary>
        public ComboKey()
        { trig_key = new uint[5]; }//初始化

        public ComboKey(uint[] trig, int index, KEY_MODE mode, ModKey mod, ProgKey prog, MediaKey media)//参数化构造函数，5组15个按键
        {
            this.index = index;//参数化第几组
            // The caller's array is kept by reference, so later changes to it show in this slot;
            // Clone is the way to get an independent trigger array.
            this.trig_key = trig; //参数化触发按键
            this.mode = mode;//参数化执行命令
            // Goes through the property, which also raises PropertyChanged, but no handler can be
            // attached yet during construction.
            this.IsActived = true;//激活按键
            this.mod = mod;//参数化全局执行命令
            this.prog = prog;//参数化程序模式，prog如果结构体有内部赋值，就会自动传进去
            this.media = media;//参数化媒体按键
        }

        //克隆方法
        public ComboKey Clone()
        { return new ComboKey() { index = index, is_actived = is_actived, isComboMode = isComboMode, trig_key = (uint[])trig_key.Clone(), mode = mode, mod = mod == null ? null : mod.Clone(), prog = prog == null ? null : prog.Clone(), media = media == null ? null : media.Clone() }; }



        ///绘制组合键图表专用///
        public event PropertyChangedEventHandler PropertyChanged;//声明事件

        /// <summary>
        /// Handlers attached to this event are not carried over by Clone, which builds a fresh
        /// object through an initializer and never touches the event.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)//声明虚事件处理程序OnPropertyChanged
        {
            //事件不为空时另外调用CLR内的方法
            if (PropertyChanged != null)
                //调用CLR内的方法,这个方法的两个参数：1.this代表事件源，2.创建一个PropertyChangedEventArgs并传递给我们事件的名称
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        //第几组
        public int Index
        {
            get { return index; }
            set
            {
                // Only this setter notifies; assigning the index field directly changes the value
                // silently.
                index = value;
                //如果接收器（监听器）需要对属性值变更采取行动，就会调用这个OnPropertyChanged方法
                OnPropertyChanged("Index"); 
            }
        }
        //触发按键名称
        public string TrigText
        {
            get
            {
                string text = "";//按键名称之间用+连接，超过12个字符时截断

                byte rowIndex = 0, colIndex = 0;
                if (trig_key != null)
                {
                    // Scans physical rows 0-4 and, within each row, columns 0-14, so names are
                    // appended in that physical order before being mapped.
                    for (int j = 0; j < 5; j++)
                    {
                        for (int i = 0; i < 15; i++)
                        {
                            //判断按键按下的BIT位
                            if ((trig_key[j] & KeyList.ScanValueList[i]) == KeyList.ScanValueList[i])
                            {
                                if (text != "")
                                    text += "+";
                                // Both indexes are reset from j and i for each hit because
                                // PhyToAppIndex rewrites them by reference.
                                rowIndex = (byte)j;//rowIndex行号为按下BIT位的几组
                                colIndex = (byte)i;//colIndex列号为按下的是哪个按键
                                KeyList.PhyToAppIndex(ref rowIndex, ref colIndex);//组合键都是对应的物理按键，所以需要调用物理位置(行列)转换前台按键位置(行列)的方法
                                text += KeyList.keyStr[rowIndex, colIndex];//换出该行列号的按键名称
                            }
                        }
                    }
                }

                // Example: three names totalling 15 characters become their first 12 characters
                // plus "...", 15 characters in all.
                if (text.Length > 12)
                    text = text.Substring(0, 12) + "...";

                return text;
            }
        }
        //执行命令名称
        public string CMDText
        {
            get
            {
                // MOD and MEDIA read mod and media directly, so the member matching mode must be
                // assigned; only the PROG case checks for null.
                switch (mode)
                {
                    case KEY_MODE.MOD://如果执行的全局命令是"修改键为"，则返回这个"修改键为"
                        if (mod.type == 0)//类型是键盘模式的时候
                            return KeyList.keyStr[mod.keyRow, mod.keyCol];//是键盘的话，返回这个键盘的行列号为这个修改键

                        else if (mod.type == 1)//类型是鼠标模式的时候
                        {
                            //先判断是鼠标的哪个模式，每个模式都有设成1的情况
                            //鼠标按键
                            if (mod.mouseButton != 0)    
                                return KeyList.mouseStr[mod.mouseButton];//返回鼠标按键位置的名称//对应的是mouseStrs里的名称
                            //鼠标滚轮
                            if (mod.mouseWheel != 0)                 
                                return KeyList.mouseStr[mod.mouseWheel];
                            //鼠标X轴
                            if ((short)mod.mouseX != 0)
                            {
                                // Button, wheel, X and Y are tested in that order and the first
                                // nonzero one decides the name; X is read as a signed 16-bit
                                // value, so a positive value picks index 10 and a negative one
                                // index 9.
                                if ((short)mod.mouseX > 0)
                                    return KeyList.mouseStr[10];  //10/9是X前进/X后退
                                else
                                    return KeyList.mouseStr[9]; 
                            }
                            //鼠标Y轴
                            if (mod.mouseY != 0)
                            {
                                // Y is only reached when button, wheel and X are all zero, and its
                                // sign is also taken from the value read as a short.
                                if ((short)mod.mouseY > 0)
                                    return KeyList.mouseStr[8]; //8/7是Y前进/Y后退
                                else
                                    return KeyList.mouseStr[7]; 
                            }
                            return "";//如果都没有，则鼠标模式就返回空
                        }
                        else
                            return "";   //不是鼠标模式和键盘模式则返回空
                    // Example: index 1 with data 4 (only bit 2 set) reads mediaStr[0, 2]; the int
                    // cast truncates the double that Math.Log returns.
                    case KEY_MODE.MEDIA:    //如果执行的全局命令是"媒体按键"
                        //media.index减1对应mediaStr的某行，列号由media.data的以2为底的对数得到
                        return KeyList.mediaStr[media.index - 1, (int)Math.Log(media.data, 2)];   
                    case KEY_MODE.PROG:                     //如果执行的全局命令是"快捷宏模式"
                        string text = "";//将要返回的快捷宏赋给text
                        if (prog != null)
                        {//prog是ProgKey结构类型在ComboKey里申明的变量，代表快捷宏按键的结构体
                            // Only the first prog.step entries are read and steps whose status is
                            // not 1 are skipped, so the text lists just the enabled steps.
                            for (int i = 0; i < prog.step; i++)//循环快捷宏按键的步骤次数，获取结构体的宏名称
                            {
                                if (prog.status[i] == 1)//判断按键状态是否打开,1为打开，0关闭
                                {
                                    if (text != "")
                                        text += "+";
                                    // Any type other than 0 is treated as a mouse button here,
                                    // while ProgStep.Name throws for types other than 0 and 1.
                                    if (prog.type[i] == 0)//如果执行的全局命令是快捷宏模式，并且结构体还是键盘按键模式
                                        text += KeyList.keyStr[prog.keyRow[i], prog.keyCol[i]];//即返回该按键行列号表示的名称
                                    else//否则是鼠标按键模式
                                        text += KeyList.mouseStr[prog.mouseButton[i]];//调用鼠标按键的某一个名称
                                }
                            }
                        }//循环后将名称进行叠加
                        if (text.Length > 12)//如果加起来超过12个，则text的前12个字符串后拼接3个点"..."
                            text = text.Substring(0, 12) + "...";
                        return text; //返回续接后的text名称
                    default:
                        // The fallback is the literal text "空", not an empty string like the MOD
                        // fallbacks.
                        return "空";   //不是以上几种模式就返回空
                }
            }
        }
        //是否激活
        public bool IsActived
        {
            get
            {//激活时属性值不为0
                if (is_actived != 0)
                    return true;
                return false;//表示未激活的属性值为0
            }
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged.
                if (value)
                    is_actived = 1;//如果值是true，是激活的
                else
                    is_actived = 0;//如果是false,不激活
                OnPropertyChanged("IsActived");
            }
        }
        //功能是否有赋值，有为ture,没有为false
        public bool IsUsed
        {
            get
            {
                // Activation is not considered: a slot with any trigger bit set counts as used
                // even if inactive, and an all-zero trigger counts as unused.
                for (int i = 0; i < 5; i++)//如果有触发按键，则返回true
                {
                    if (trig_key[i] != 0)
                        return true;
                }
                return false;
            }
        }
    }
    
    [Serializable]
    public class ComboKeyProg//组合键整体数据，下标0是第一组组合键数据
    {
        public uint uid;
        public ushort allStep;//全局有效步数
        public byte nullA;
        public byte key_cnt;//程序组数
        public ComboKey[] key;//组合key的数据结构体,里面装的就是32个ComboKey类型的结构体

        public ComboKeyProg()
        {
            key = new ComboKey[32];//结构体里面第0行是一组组合键
            // Each slot gets its own default ComboKey, so all 32 start inactive with a zero
            // trigger array and null mod, prog and media; key_cnt and allStep stay 0.
            for (int i = 0; i < 32; i++)
            {
                key[i] = new ComboKey();//结构体数组里的每一个元素都是一个ComboKey结构体类型
            }
        }
    }
}
