/*
 * Data models for RGB and step-sequence key settings: a 5-by-15 key name table, per-key colour
 * settings, custom step sequences held in parallel arrays, and the whole-board MixEnter with a
 * 15-by-5 grid of keys. ME_CustomStep wraps one index of an ME_Custom sequence for display,
 * reading row, column and status from the parallel arrays and deriving a shown interval from the
 * delay array.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.ID68
{
    public class ME_list
    {
        /// <summary>
        /// Indexed [row, column] with 5 rows and 15 columns, so ME_CustomStep.Name needs row 0-4
        /// and col 0-14.
        /// </summary>
        public static readonly string[,] keyStr = new string[,]//list索引到命令单元格，一共5*15的数据
        {
                {"ESC","F1","F2","F3","F4","F5","F6","F7","F8","F9","F10","F11","F12","Pause","Del"},
                {"`","1","2","3","4","5","6","7","8","9","0","-","=","Back Space",""},
                {"Tab","Q","W","E","R","T","Y","U","I","O","P","[","","",""},
                {"Caps Lock","","S","D","F","G","H","J","K","L",";","'","\\","Enter","Home"},
                {"Shift","Z","X","","","","N","","",".","/","","Up","",""},
        };
    }

    public class ME_Normal//5个bytes数据，然后打包给固件
    {
        public byte isCustomRGB;//0使用MIXENTER发送的颜色，1使用逐键RGB中的颜色
        public byte r;
        public byte g;
        public byte b;
    }

    [Serializable]
    public class ME_Custom//自定义模式
    {
        public const int MAX_STEP = 800;//每一个键800*5bit=4000bit==500字节，最大500字节数据量，15*5==75个键都是自定义，25%扫描率
        public byte isMulti;//功能是否叠加,1是叠加，2是不叠加
        public byte isRoll;//1表示滚动
        public ushort step;//步数
        public uint rollDelay;//表示往下滚动，滚动的时间延时
        public uint[] delay;//表示滚动的速率,滚动延时表示以完成一遍动作所用的时间
        public byte[] col;//表示动作的列
        public byte[] row;//表示动作的行
        public byte[] status;//表示动作按键的状态是按下还是抬起
        public int downCnt;
        public int upCnt;

        /// <summary>
        /// Allocates the four parallel arrays at the given length but leaves the step field at 0;
        /// callers set step themselves, and Clone copies the arrays only when step is above 0.
        /// </summary>
        public ME_Custom(ushort step)
        {
            delay = new uint[step];//按步数声明delay、col、row、status空间
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }

        //默认构造
        public ME_Custom()
        {
        }
        //克隆方法
        public ME_Custom Clone()
        {
            ME_Custom key  = new ME_Custom();
            key.isMulti = isMulti;
            key.isRoll = isRoll;
            key.rollDelay = rollDelay;
            key.step = step;
            // With step 0 the copy keeps the default constructor's null arrays; otherwise the
            // whole arrays are copied, so the clone's arrays are independent of this object's.
            if (step > 0)
            {//为0返回默认构造的空间，否则增加空间
                key.delay = (uint[])delay.Clone();        //需要强制类型转换
                key.col = (byte[])col.Clone();
                key.row = (byte[])row.Clone();
                key.status = (byte[])status.Clone();
            }
            return key;
        }

    }

    [Serializable]
    public class ME_Key  //MIXENTER的按键结构
    {
        public byte locked;//按键锁定，先初始化MixEnter成0，这里没有赋值，所以为0
        public byte mode;//0 ERROR，1 NORMAL，2 CUSTOM
        byte _res0;
        byte _res1;
        public byte isCustomRGB;//0使用MIXENTER发送的颜色，1使用逐键RGB中的颜色
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;//自定义个数是有限值800个最多，可以设置多个然后一起播放
    }

    [Serializable]
    public class MixEnter
    {
        public uint uid;//特殊键混光UID为0x00070002，表示是什么东西的混光
        public uint allStep;//有效自定义步骤的总数
        public byte entireMode;//整体设置是否为定制模式，0 ERROR，1 NORMAL，2 CUSTOM
        public byte entireCustomRGB;//整体设置是否为定制RGB模式,0使用MIXENTER发送的颜色，1使用逐键RGB中的颜色
        public byte entireR;//RGB颜色
        public byte entireG;
        public byte entireB;
        public ME_Key[,] key;//15行*5列

        public MixEnter()
        {
            uid = 0x70002;//函数的构造方法，给uid赋值
            // Indexed [h, v] as 15 by 5, the transpose of ME_list.keyStr's layout; each of the 75
            // cells gets its own ME_Key with all fields 0 and custom null.
            key = new ME_Key[15, 5];//声明key数组结构体15行*5列
            for (int h = 0; h < 15; h++)
            {
                for (int v = 0; v < 5; v++)
                {
                    key[h, v] = new ME_Key();//声明许多ME_Key(MixEnter按键结构空间) 
                }
            }
        }
    }

    //需要刷新的属性，通知UI控件自动更新
    public class ME_CustomStep:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;//属性更改事件
        internal void OnPropertyChanged(string propertyName)//声明方法
        {
            if (PropertyChanged != null)//如果属性名为PropertyChanged不为空
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));//则进行调用方法，方法的参数：1.事件来源（类）,2事件处理类传递的对象（属性）
        }
        private ME_Custom custom;//实例对象，获取自定义的属性值
        private int curStep;//当前步骤
        private int step;
        private string interval;
        //构造方法，参数的含义：custom数据结构，curStep当前步数，isSumDelay
        public ME_CustomStep(ME_Custom custom, int curStep, bool isSumDelay)
        {
            this.custom = custom;
            this.curStep = curStep;
            // Displayed numbering starts at 1 while curStep stays the 0-based array index.
            Step = this.curStep + 1;
            // With isSumDelay the delay array holds running times and the shown interval is the
            // gap to the previous step; for example delays 100, 250, 400 give "150" at curStep 2,
            // and step 0 shows its own delay.
            if (isSumDelay)
            {

                if (curStep > 0)
                {//获取与上一步之间的延时时间
                    Interval = (custom.delay[curStep] - custom.delay[curStep - 1]).ToString();
                }
                else
                {
                    Interval = custom.delay[curStep].ToString();
                }
            }
            else
            {
                // Otherwise each delay entry is already a per-step interval and is shown
                // unchanged.
                Interval = custom.delay[curStep].ToString();
            }
        }
        //属性值的步数，声明步数
        public int Step
        {
            get { return step; }
            set { step = value; }
        }
        ////属性值的名称，返回自定义的键行和列
        public string Name
        {
            // Reads the row and col arrays at curStep on every call, so changes to custom show on
            // the next read.
            get { return ME_list.keyStr[custom.row[curStep], custom.col[curStep]]; }
        }
        //属性值的状态，1是按下，其他是抬起
        public string Status
        {
            get { return custom.status[curStep] == 1 ? "按下" : "抬起"; }
        }
        //属性值的延时动作时长
        public string Interval
        {
            get { return interval; }
            set{
                // Only the string is stored; custom.delay is not updated, unlike
                // ProgStep.Interval, which writes through to the ProgKey.
                interval = value;//interval是string类型，需要进行通知PropertyChanged
                OnPropertyChanged("Interval");//调用方法进行更新
            }

        }

    }
}
