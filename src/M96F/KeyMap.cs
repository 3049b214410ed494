/*
 * Defines the byte-level vocabulary that the M96F keyboard code uses to build and read device
 * packets and to route UI page events. MASTER_CMD names the command byte. Each *_INDEX enum gives
 * byte offsets inside a packet, with PACK_HEAD at 0 and MASTER at 1 in every one that names them.
 * The *PageCmd enums give page event codes, and every one of them uses 0x10 for OPEN. The structs
 * hold fixed-size settings for each lighting area. None of this runs on its own, so the effect of
 * any change shows up only in code that reads these values.
 */
using System;

namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// Every value fits in one byte (the largest is 0xFE), and no two members share a value, so a
    /// received command byte matches at most one member. Members are grouped by purpose, not
    /// sorted. The data-block commands run from 0 to 0x10, and the checksum and control commands
    /// are spread between 0xAB and 0xFE. A new member needs a byte that no other entry in this list
    /// already uses.
    /// </summary>
    public enum MASTER_CMD : int
    {
        KEY_M1_CRC = 0xc1,     //M1 按键CRC
        KEY_M2_CRC = 0xc2,     //M2 按键CRC
        CBK_CRC = 0xc3,        //一键功能CRC
        ME_CRC = 0xc5,         //单键特效CRC

        //游戏管家下载数据
        DRIVER_INIT = 0,                //初始化驱动数据
        SLAVE_INIT = 1,                 //初始化从机数据

        DEV = 2,                        //硬件设备参数
        LIGHT_CFG = 0x10,                 //光效配置

        KEY_LAYER = 12,                  //组合按键
        KEY = 3,                        //按键功能
        KEY_SEQ = 4,                    //按键序列
        CBK = 13,                       //一键功能
        CBK_SEQ = 14,                   //一键序列
        MB = 5,                         //光效模式－正面
        MB_EQ = 6,                      //光效模式－正面－EQ
        MA = 7,                         //光效模式－中间
        MT = 8,                         //光效模式－键盘顶部 
        ME = 9,                        //光效模式－单点光效
        ME_SEQ = 0x0A,                     //光效模式－单点光效－序列数据
        MC = 0x0B,                        //光效模式－底部光效

        //无线电收发

        G24_SET = 0xF,                 // G24设置

        ASSOCIATE_CMD = 0xAB,          //联动光效下载命令
        BAT = 0xb1,                    //查询电池信息
        HOOK_OP = 0xE1,                //钩子开启
        HOOK_ED = 0xE2,                //钩子关闭
        DRIVER_OP = 0xF1,              //游戏管家下载开始     
        DRIVER_ED = 0xF2,              //游戏管家下载结束
        FN_OP = 0xF3,                    //写FN功能
        FN_ED = 0xF4,                    //写FN功能
        PLAY_NEXT = 0xF5,              //play next
        PLAY_PREVIOUS = 0xF6,          //play previous
        PLAY_PAUSE = 0xF7,             //play pause
        SAVE_END = 0xFE,                //键盘存储完毕

        /// <summary>
        /// These two codes equal NaviPageCMD.FACTORY_RESET and NaviPageCMD.IAP_MODE (0xCC and
        /// 0xDD). A navigation code with either value can therefore be compared directly with a
        /// command byte, and changing only one side breaks that match.
        /// </summary>
        FACTORY_RESET = 0xCC,  //恢复出厂设置
        IAP_MODE = 0xDD,       //进入烧写模式
        LAG_TEST = 0xde,   //延时测试
    }
    /// <summary>
    /// Four single-byte fields with no alignment gaps, so the struct is exactly four bytes with its
    /// fields in declaration order. The two flags are bytes rather than bool, which keeps each one
    /// at a fixed one-byte width.
    /// </summary>
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;

    }

    //按键光效序列索引
    public enum SEQ_INDEX : int
    {
        /// <summary>
        /// Offsets are byte positions inside one sequence packet. Bytes 0 to 7 form the transfer
        /// header, and per-key and per-step fields start at 8.
        /// </summary>
        PACK_HEAD = 0,          //固件头 SEQ_INDEX
        MASTER = 1,             //主命令
        SEQ_CMD = 2,            //序列命令 (SEQ_CMD)
        /// <summary>
        /// Two-byte fields take two offsets. ALL_PACK_CNT covers bytes 3 and 4, so CUR_PACK_NUM
        /// starts at 5 and LAST_PACK_STEP at 7. Widening any field shifts every offset after it.
        /// </summary>
        ALL_PACK_CNT = 3,       //总数据包个数(2 bytes)
        CUR_PACK_NUM = 5,       //当前个数(2 bytes)
        LAST_PACK_STEP = 7,     //最后一包中的step个数(1 byte)

        KEY_COL = 8,            //当前按下的列
        KEY_ROW = 9,            //当前按下的行
        /// <summary>
        /// ALL_STEP covers bytes 10 and 11 and STEP_INTERVAL covers 12 to 15, so the step fields
        /// begin at 16.
        /// </summary>
        ALL_STEP = 10,          //总数据步数(2 bytes)
        STEP_INTERVAL = 12,     //步间延时(4 bytes)
        STEP_TYPE = 16,         //数据类型
        STEP_COL = 17,
        STEP_ROW = 18,
        /// <summary>
        /// STEP_MOUSE and STEP_COL both name byte 17, so a single step can hold only one of them
        /// there; whichever is written last is what the packet carries.
        /// </summary>
        STEP_MOUSE = 17,
        STEP_STATUS = 19,       //0 release
    }

    //key_board device config 
    public enum power_mode_t : int
    {
        /// <summary>
        /// POWER_INVALID (0xF0) also has the 0x10 bit set, so masking it with POWER_MODE_BIT yields
        /// LOW_POWER_MODE. Compare a raw value with POWER_INVALID before masking it.
        /// </summary>
        POWER_INVALID = 0xf0,

        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,

        /// <summary>
        /// Mask for the mode bit. For a raw 0x13, 0x13 &amp; 0x10 = 0x10 gives LOW_POWER_MODE; for
        /// 0x03 the result is 0, which gives HIGH_POWER_MODE. Because the mask equals
        /// LOW_POWER_MODE, 0x10 has two names in this enum.
        /// </summary>
        POWER_MODE_BIT = 0x10,
    }

    public enum conn_mode_t : int
    {
        /// <summary>
        /// USB is 0x0F while the two BLE profiles are 0 and 1, so the values are not a contiguous
        /// 0-based range and cannot be used as a plain index.
        /// </summary>
        USB_MODE = 0x0f,

        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01,
    }

    //m96f media
    public enum MediaModePageCmd
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        CANCEL = 0x12,             //取消
        CLOSE = 0x1F,              //关闭
    }
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
    }

    /// <summary>
    /// With natural alignment this struct is 12 bytes. type to mouseButton take bytes 0 to 3,
    /// mouseX and mouseY sit at 4 and 6, mouseWheel and mode at 8 and 9, and interval at 10. The
    /// key coordinates and the mouse fields are separate, so both can hold values at once.
    /// </summary>
    public struct ModeKeyStruct
    {
        public byte type;          //普通键类型
        public byte keyRow;        //按键坐标
        public byte keyCol;        //按键坐标
        public byte mouseButton;    //mouse按钮
        public ushort mouseX;       //目标位置X
        public ushort mouseY;       //目标位置Y
        public byte mouseWheel;     //滚轮
        public byte mode;           //可编程模式
        public ushort interval;      //执行间隔
    }

    //m96f attach pad 
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,               //打开
        /// <summary>
        /// Each sub-page code is the MA_MODE_CMD value plus 0x10: RIPPLE 1 becomes 0x11 and LASER 2
        /// becomes 0x12.
        /// </summary>
        MA_RIPPLE = 0x11,            //点击涟漪
        MA_LASER = 0x12,             //跟随激光

        SUB_CLOSE = 0x1D,          //小页面开始关闭动画
        SUB_CLOSE_OVER = 0x1E,     //小页面完成动画
        CLOSE = 0x1F,              //关闭
    }
    /// <summary>
    /// Thirteen modes numbered 1 to 13 with no gaps. MixCircle keeps one MC_Light block for each of
    /// them, but its field order does not follow these numbers (breath comes first although BREATH
    /// is 3).
    /// </summary>
    public enum MC_MODE_CMD : int
    {
        APM_GRADIENT = 1,
        APM_STREAM = 2,
        BREATH = 3,
        GRADIENT = 4,
        STREAM = 5,
        STAR = 6,
        NORMALLY = 7,
        BLINK = 8,
        APM_REPTILE = 9,
        TIMER = 10,
        BUMP = 11,
        LAZER = 12,
        HORSE = 13,
    }

    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MA_MODE_CMD : int
    {
        RIPPLE = 0x01,               //涟漪
        LASER = 0x02,                //跟随激光
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MA_INDEX : int
    {
        PACK_HEAD = 0,		//固件头 
        MASTER = 1,			//主命令
        MODE = 2,           //模式
        /// <summary>
        /// SPEED1 covers bytes 3 and 4 and SPEED2 covers bytes 5 and 6, so the colour flag lands at
        /// 7 and the three channels at 8 to 10.
        /// </summary>
        SPEED1 = 3,            //速度1
        SPEED2 = 5,            //speed2
        IS_CUSTOM_RGB = 7,  //是否第10个字节，自定义颜色了
        R = 8,              //R色道
        G = 9,              //G色道
        B = 10,              //B色道
    }

    /// <summary>
    /// The packet order differs from the MB_Breath and MB_Light field order. The packet puts DIR at
    /// 3, the speeds at 4 to 7 and colour at 8 to 11, while the structs put colour before speed.
    /// Converting between the two must go field by field, not by copying a block.
    /// </summary>
    public enum MB_INDEX : int
    {
        PACK_HEAD = 0,		//固件头 
        MASTER = 1,			//主命令 
        MODE = 2,           //模式
        DIR = 3,            //方向
        SPEED1 = 4,            //速度
        SPEED2 = 6,            //speed2

        IS_CUSTOM_RGB = 8,  //是否第10个字节，自定义颜色了
        R = 9,              //R色道
        G = 10,              //G色道
        B = 11,              //B色道

        /// <summary>
        /// EQ settings reuse bytes 8 to 11. IS_CUSTOM_RGB and EQ_MODE share byte 8, and likewise R
        /// with EQ_BUTTOM_MODE, G with EQ_MAIN_GAIN and B with EQ_SPEC_GAIN, so one packet can
        /// carry only one of the two sets.
        /// </summary>
        EQ_MODE = 8,        //EQ模式，0为动光，1为流光，2为静光
        EQ_BUTTOM_MODE = 9, //EQ氛围，0为单色渐变，1为七彩渐变
        EQ_MAIN_GAIN = 10,   //主音量
        EQ_SPEC_GAIN = 11,   //单频段音量
    }
    /// <summary>
    /// Modes run from 0 to 23 without gaps. DARK stands apart at 254, so anything sized or looped
    /// by the highest regular mode has to handle it separately.
    /// </summary>
    public enum MB_MODE_CMD : int
    {
        NONE = 0,        //MixButtomView的音频光效
        EQ = 1,        //EQ
        NORMALLY = 2,  //静色
        BREATH = 3,    //呼吸
        GRADIENT = 4,  //渐变
        STREAM = 5,    //流光
        STAR = 6,      //星空
        ROLL = 7,      //滚轮
        RIPPLE = 8,    //点击光效
        WIND = 9,      //风起云涌
        WAVE  = 10,     //彩色波浪
        LADDER = 11,   //阶梯
        RAIN = 12,     //彩色水滴
        ASSOCIATE = 13,//联动光效
        CROSS = 14,    //光轴
        BUMP = 15,     //滚轮流光
        WV = 16,       //波浪
        ROTATION = 17, //射线
        BLINK = 18, 
        DONUT = 19,   //彩色圆环
        LOVE = 20,
        MOBA = 21,    
        FPS = 22,
        HELIX = 23,
        DARK = 254,    //灭灯
    }
    /// <summary>
    /// Unlike the other page enums, three commands (0x01 to 0x03) sit below OPEN. EQ_EXT_RESET sits
    /// just below CLOSE and TEST_ADD well above it.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,               //打开
        SET_RECORD_DEVICE = 0x01,     //设置录音设备
        STYLE_DYANMIC = 0x02,     //动光风格
        STYLE_SLOW = 0x03,     //流光风格
        EQ_EXT_RESET = 0x1e,
        CLOSE = 0x1F,              //关闭
        TEST_ADD = 0xe0,
    }
    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_StarPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_RollPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_WindPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_WavePageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_LadderPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_RainPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_AssociatePageCmd
    {
        OPEN = 0x10,               //打开
        ADD = 0x11,                //添加应用
        APPLAY = 0x12,             //应用

        DELETE = 0x14,             //删除
        CLEAR = 0x15,              //清空
        MOVE_UP = 0x16,            //上移
        MOVE_DOWN = 0x17,          //下移
        SELECTOR_OPEN = 0x1B,      //打开选择器
        SELECTOR_RETURN = 0x1C,    //选择器返回
        SUB_CLOSE = 0x1D,          //小页面开始关闭动画
        SUB_CLOSE_OVER = 0x1E,     //小页面完成动画
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_AssociateAddPageCmd
    {
        OPEN = 0x10,               //打开
        SELECT_FILE = 0x12,        //选择文件
        CANCEL = 0x13,             //取消
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_CrossPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_BumpPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_WvPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_RotationPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_BlinkPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_DonutPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_LovePageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_MobaPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_FpsPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MB_HelixPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    //m96f buttom pad
    public enum MixButtomPageCmd
    {
        OPEN = 0x10,               //打开

        /// <summary>
        /// These page codes are not MB_MODE_CMD plus 0x10 throughout. MB_EQ (0x11) matches EQ (1)
        /// and MB_ROLL (0x17) matches ROLL (7). But MB_BREATH is 0x12 while BREATH is 3, and 0x12 -
        /// 0x10 = 2 is NORMALLY. Translating a page code to a mode therefore needs an explicit
        /// mapping.
        /// </summary>
        MB_EQ = 0x11,               //EQ
        MB_BREATH = 0x12,           //呼吸
        MB_STREAM = 0x13,           //流光
        MB_STAR = 0x14,             //星空
        MB_NORMALLY = 0x15,         //静色
        MB_GRADIENT = 0x16,         //渐变
        MB_ROLL = 0x17,             //滚轮
        MB_RIPPLE = 0x18,           //涟漪
        MB_WIND = 0x19,             //风起云涌
        MB_WAVE = 0x1A,             //波动
        MB_LADDER = 0x1B,           //阶梯
        MB_RAIN = 0x1C,             //彩色水滴
        MB_ASSOCIATE = 0x1D,        //联动光效
        MB_CROSS = 0x1E,            //光轴
        MB_BUMP = 0x1f,             //滚轮流光
        MB_WV = 0x20,               //波浪
        MB_ROTATION = 0x21,         //射线
        MB_BLINK = 0x22,            //光点
        MB_DONUT = 0x23,             //donut
        MB_LOVE = 0x24,
        MB_MOBA = 0x25, 
        MB_FPS = 0x26,
        MB_HELIX = 0x27,


        /// <summary>
        /// Mode codes on this page reach 0x27, past the 0x1D to 0x1F used for closing on other
        /// pages, so the close codes here sit at 0xED to 0xEF.
        /// </summary>
        SUB_CLOSE = 0xed,          //小页面开始关闭动画
        SUB_CLOSE_OVER = 0xee,     //小页面完成动画
        CLOSE = 0xef,              //关闭
    }
    /// <summary>
    /// With natural alignment this struct is 14 bytes: two mode bytes, the two ushort speeds at 2
    /// and 4, spec_count at 6 and the seven gains at 7 to 13.
    /// </summary>
    public struct MB_Eq
    {
        public byte mode;               //EQ模式，0为动光，1为流光，2为静光
        public byte buttomMode;         //EQ氛围，0为单色渐变，1为七彩渐变
        public ushort stream_speed;      //流光速度
        public ushort spec_speed;        //动光速度
        public byte spec_count;         //动光数量
        /// <summary>
        /// Gains are signed bytes, and the stated 0 to 18 range fits well within -128 to 127. The
        /// six band gains are separate fields rather than an array, so the struct keeps a fixed
        /// size with no separate allocation.
        /// </summary>
        public sbyte main_gain;          //主音量, 0 - 18. def = 8
        public sbyte spec_gain1;         //单频段音量, 0 - 18. def = 8
        public sbyte spec_gain2;         //单频段音量, 0 - 18. def = 8
        public sbyte spec_gain3;         //单频段音量, 0 - 18. def = 8
        public sbyte spec_gain4;         //单频段音量, 0 - 18. def = 8
        public sbyte spec_gain5;         //单频段音量, 0 - 18. def = 8
        public sbyte spec_gain6;         //单频段音量, 0 - 18. def = 8
    }

    /// <summary>
    /// One public mode byte and three private bytes make four bytes in all. Nothing in the struct
    /// assigns the private bytes, so a default-constructed value keeps them at zero.
    /// </summary>
    public struct MB_Associate
    {
        public byte mode;  //联动模式
        private byte nullA;
        private byte nullB;
        private byte nullC;
    };

    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    /// <summary>
    /// Eight bytes: six single bytes, then speed1 as a ushort at offset 6. MixButtom uses this
    /// shape for most of its effects.
    /// </summary>
    public struct MB_Breath
    {
        public byte dir;
        public byte nullA;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }
    /// <summary>
    /// Also eight bytes, but with two speeds and no custom-colour flag. MixButtom uses it for
    /// gradient, star and wind.
    /// </summary>
    public struct MB_Light
    {
        public byte dir;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
        public ushort speed2;
    }

    /// <summary>
    /// Holds a separate settings block for each bottom-strip effect plus one mode byte, so each
    /// effect's values are stored apart from the others. There are 23 blocks, one for each mode
    /// from EQ to HELIX in MB_MODE_CMD: MB_Eq, MB_Normally, MB_Associate, three MB_Light and
    /// seventeen MB_Breath.
    /// </summary>
    public struct MixButtom
    {
        public byte mode;
        public byte nullA;
        public MB_Eq eq;                                        //0x11
        public MB_Normally normally;                            //0x12
        public MB_Breath breath;                                //0x13
        public MB_Light gradient;                               //0x14
        public MB_Breath stream;                                //0x15
        public MB_Light star;                                   //0x16
        public MB_Breath roll;                                  //0x17
        public MB_Breath ripple;                                //0x18
        public MB_Light wind;                                   //0x19
        public MB_Breath wave;                                  //0x1a
        public MB_Breath ladder;                                //0x1b
        public MB_Breath rain;                                  //0x1c
        public MB_Associate associate;                          //0x1d 0xab
        public MB_Breath cross;                                 //0x1e 0x1c
        public MB_Breath bump;                                  //0x1f 0x1e
        public MB_Breath wv;                                    //0x20 0x1f
        public MB_Breath rotation;                              //0x21 0x20
        public MB_Breath blink;                                 //0x22 0x21
        public MB_Breath donut;                                 //0x23 0x22
        public MB_Breath love;                                  //0x24 0x23
        public MB_Breath moba;                                  //0x25 0x24
        public MB_Breath fps;                                   //0x26 0x25
        public MB_Breath helix;                                 //0x27 0x26
    }

    //m96f MixCircle Page
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,               //打开
        /// <summary>
        /// Each mode page code is the ME_MODE value plus 0x10 for all five modes: SINGLE 1 becomes
        /// 0x11, and so on through RIPPLE 4 as 0x14, with PROG 0x15 pairing with CUSTOM 5.
        /// </summary>
        SINGLE = 0x11,             //单键模式
        AREA = 0x12,               //滑动模式
        LAZER = 0x13,              //激光模式
        RIPPLE = 0x14,             //涟漪模式
        PROG = 0x15,               //录制模式
        IMPORT = 0x18,             //导入
        EXPORT = 0x19,             //导出
        RESET = 0x1A,              //重置
        LOCK = 0x1B,
        SELECTOR_RETURN = 0x1C,    //选择器返回
        SUB_CLOSE = 0x1D,          //小页面开始关闭动画
        SUB_CLOSE_OVER = 0x1E,     //小页面完成动画
        CLOSE = 0x1F,              //关闭
    }

    /// <summary>
    /// Same names and values as ME_MODE below, so a value of one converts to the other with a plain
    /// cast. Changing one enum without the other breaks that conversion.
    /// </summary>
    public enum ME_MODE_CMD : int
    {
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5,
    }

    public enum ME_OFFSET : int
    {
        /// <summary>
        /// Equals the total size of the MixEnterStruct fields before key: crc_value 4 + allStep 2 +
        /// six single bytes = 12.
        /// </summary>
        INIT_STRUCT_OFFSET = 12,
    }

    public enum ME_MODE : int //不同的光效模式
    {
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5,
    }

    public enum PROG_CMD : int
    {
        PROG_SINGE_SET = 0x01,
        PROG_SINGE_RESET = 0x02,
        PROG_ALL_SET = 0x03,
        PROG_ALL_RESET = 0x04,
        PROG_ALL_DATA_START = 0x05,
        PROG_ALL_DATA_GET = 0x06,
    }

    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        CANCEL = 0x12,             //取消
        CLOSE = 0x1F,              //关闭
    }
    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        CANCEL = 0x12,             //取消
        CLOSE = 0x1F,              //关闭
    }
    public enum ME_CustomPageCMD
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        RECORD = 0x12,             //录制
        COMPLETE = 0x13,           //完成
        MOUSE_HOOK_PAUSE = 0x14,   //暂停鼠标钩子
        MOUSE_HOOK_RESUME = 0x15,  //恢复鼠标钩子
        APPLY_DELAY = 0x16,        //应用延时
        CANCEL_DELAY = 0x17,       //取消延时
        CLOSE = 0x1F,              //关闭
    }
    public enum ProgModePageCmd
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        RECORD = 0x12,             //录制
        COMPLETE = 0x13,           //完成
        APPLY_DELAY = 0x16,        //应用延时
        CANCEL_DELAY = 0x17,       //取消延时
        CLOSE = 0x1F,              //关闭
    }

    public enum ModModePageCmd
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        CANCEL = 0x12,             //取消
        CLOSE = 0x1F,              //关闭
    }
    /// <summary>
    /// 24 bytes in total. The two flags come first, then step as a ushort at 2 and rollDelay as a
    /// uint at 4. Four private uints that nothing here assigns fill offsets 8 to 23.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
	    public ushort step;     
        public uint rollDelay;
        private uint nullA;
        private uint nullB;
        private uint nullC;
        private uint nullD;
    }

    /// <summary>
    /// Eight single bytes followed by the 24-byte ME_CustomStruct, so each key entry is 32 bytes.
    /// </summary>
    public struct ME_KeyStruct
    {
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_CustomStruct custom;
    }
    public struct MixEnterStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        private byte nullA;
        /// <summary>
        /// A two-dimensional array field is a reference. It is null until an array is assigned, and
        /// copying the struct copies only the reference, so both copies then share one grid.
        /// </summary>
        public ME_KeyStruct[,] key;
    }
    public enum ME_INDEX : int
    {
        PACK_HEAD = 0,		   //固件头 
        MASTER = 1,			   //主命令

        ME_CMD = 2,            //单键光效命令
        /// <summary>
        /// ME_ALL_STEP spans bytes 3 and 4, so the key column starts at 5.
        /// </summary>
        ME_ALL_STEP = 3,       //所有数据的个数

        KEY_COL = 5,           //产生事件的列
        KEY_ROW = 6,           //产生事件的行

        /// <summary>
        /// Bytes 7 to 12 follow ME_KeyStruct's order (locked, mode, colour flag, r, g, b) but leave
        /// out nullA and nullB.
        /// </summary>
        IS_LOCK = 7,
        MODE = 8,              //非编程模式
        IS_CUSTOM_RGB = 9,     //是否自定义颜色
        LED_R = 10,            //r色道自定义颜色
        LED_G = 11,            //g色道自定义颜色
        LED_B = 12,            //b色道自定义颜色
        IS_ROLL = 13,          //是否滚动光效
        /// <summary>
        /// ROLL_DELAY takes four bytes (14 to 17) to match the uint in ME_CustomStruct, which puts
        /// STEP at 18.
        /// </summary>
        ROLL_DELAY = 14,       //滚动延时
        STEP = 18,             //单个位置的光效所占字节
    }
    //m96f top pad
    public enum MixTopPageCmd
    {
        OPEN = 0x10,               //打开
        /// <summary>
        /// Here each page code is the MT_MODE_CMD value plus 0x10 for all three modes: NORMALLY 1
        /// is 0x11, BREATH 2 is 0x12 and GRADIENT 3 is 0x13.
        /// </summary>
        NORMALLY = 0x11,           //静色
        BREATH = 0x12,             //呼吸
        GRADIENT = 0x13,           //渐变
        IMPORT = 0x18,             //导入
        EXPORT = 0x19,             //导出
        RESET = 0x1B,              //重置

        SELECTOR_RETURN = 0x1C,    //选择器返回
        SUB_CLOSE = 0x1D,          //小页面开始关闭动画
        SUB_CLOSE_OVER = 0x1E,     //小页面完成动画
        CLOSE = 0x1F,              //关闭
    }

    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,               //打开
        SAVE = 0x11,               //保存
        CANCEL = 0x12,             //取消
        CLOSE = 0x1F,              //关闭
    }
    public enum MT_MODE_CMD : int
    {
        NORMALLY = 1,
        BREATH = 2,
        GRADIENT = 3,
    }
    /// <summary>
    /// A packet carries one LED's active flag and mode and a single A/R/G/B colour at bytes 7 to
    /// 10. MT_Led stores two colours, so only one of them fits in a given packet.
    /// </summary>
    public enum MT_INDEX : int
    {
        PACK_HEAD = 0,		//固件头 
        MASTER = 1,			//主命令 
        CMD_TYPE = 2,       //类型
        COL = 3,            //列
        ROW = 4,            //行
        ACTIVE = 5,         //是否激活
        MODE = 6,           //模式
        A = 7,              //白色
        R = 8,              //R色道
        G = 9,              //G色道
        B = 10,              //B色道
    }
    /// <summary>
    /// Codes 1 to 6 address groups of LEDs, from a single LED up to all of them. Codes 7 and 8
    /// cover a whole-board data transfer.
    /// </summary>
    public enum MT_CMD : int
    {
        SINGLE = 1,			//单个LED灯
        ROW = 2,			//指定行
        WASD = 3,			//WASD区
        ARROW = 4,			//方向键区
        ALL_SET = 5,		//所有LED灯
        ALL_RESET = 6,     //重置LED所有灯为正常图标光效

        ALL_DATA_START = 7, //启动传输整键数据
        ALL_DATA_GET = 8, //启动传输整键数据
    }

    [System.SerializableAttribute()]
    public struct MT_Light
    {
        public byte a;
        public byte r;
        public byte g;
        public byte b;
    }

    /// <summary>
    /// Ten bytes: the two flags followed by two four-byte MT_Light colours.
    /// </summary>
    [System.Serializable]
    public struct MT_Led
    {
        public byte actived;            //是否激活
        public byte mode;               //模式
        public MT_Light normally;       //静态颜色
        public MT_Light breath;         //呼吸颜色
    }

    /// <summary>
    /// The grid is a reference that starts out null. It must be allocated before any led[...]
    /// access, or that access throws NullReferenceException.
    /// </summary>
    public struct MixTop
    {
        public MT_Led[,] led;
    }

    //m96f circle pad
    public enum MixCirclePageCmd
    {
        OPEN = 0x10,               //打开

        /// <summary>
        /// Page codes equal MC_MODE_CMD plus 0x10 only from MC_STAR (0x16, STAR 6) onward. The
        /// first five do not match; for example, MC_APM_STREAM is 0x11 while APM_STREAM is 2.
        /// Converting between the two needs a mapping.
        /// </summary>
        MC_APM_STREAM = 0x11,       //大触哈密瓜流光
        MC_STREAM = 0x12,           //流光
        MC_APM_GRADIENT = 0x13,     //大触哈密瓜渐变
        MC_BREATH = 0x14,           //呼吸
        MC_GRADIENT = 0x15,         //渐变
        MC_STAR = 0x16,             //星空
        MC_NORMALLY = 0x17,         //静色

        MC_BLINK = 0x18,        //光点
        MC_APM_REPTILE = 0x19,  //旺卡爬行
        MC_TIMER = 0x1a,        //定时编程
        MC_BUMP = 0x1b,         //击打
        MC_LAZER = 0x1c,        //激光
        MC_HORSE = 0x1d,        //走马灯

        /// <summary>
        /// Mode codes on this page reach 0x1D, the value other pages use for SUB_CLOSE, so the
        /// close codes here sit at 0xFD to 0xFF.
        /// </summary>
        SUB_CLOSE = 0xfd,          //小页面开始关闭动画
        SUB_CLOSE_OVER = 0xfe,     //小页面完成动画
        CLOSE = 0xff,              //关闭
    }

    public enum MC_INDEX : int
    {
        PACK_HEAD = 0,		//固件头 
        MASTER = 1,			//主命令 
        /// <summary>
        /// MODE sits at byte 3 here, and byte 2 has no name, unlike MA_INDEX and MB_INDEX where
        /// MODE is at 2. The speeds take bytes 4 to 7 and colour 8 to 11, which is the reverse of
        /// MC_Light's field order.
        /// </summary>
        MODE = 3,           //模式
        SPEED1 = 4,         //速度
        SPEED2 = 6,         //speed2
        IS_CUSTOM_RGB = 8,  //是否自定义颜色
        R = 9,              //R色道
        G = 10,             //G色道
        B = 11,             //B色道
    }

    /// <summary>
    /// Eight bytes: the colour flag and three channels, then two ushort speeds at 4 and 6.
    /// </summary>
    public struct MC_Light
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
        public ushort speed2;
    }

    /// <summary>
    /// A mode byte and nullA are followed by thirteen eight-byte MC_Light blocks, one for each
    /// MC_MODE_CMD value.
    /// </summary>
    public struct MixCircle
    {
        public byte mode;
        public byte nullA;
        public MC_Light breath;
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;
        public MC_Light apmStream;
        public MC_Light normally;
        public MC_Light blink;
        public MC_Light apm_reptile;
        public MC_Light timer;
        public MC_Light bump;
        public MC_Light lazer;
        public MC_Light horse;
    }

    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    public enum MC_StarPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }

    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }

    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }

    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }

    public enum MC_TimerPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }

    public enum MC_BumpPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }

    public enum MC_LazerPageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }

    public enum MC_HorsePageCmd
    {
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
    }
    //m96f设置页面
    public enum SettingPageCmd
    {
        /// <summary>
        /// DC, DC_PLUS and PWM sit above CLOSE, at 0x21 to 0x23, outside the 0x10 to 0x1F range
        /// that OPEN and CLOSE bound.
        /// </summary>
        OPEN = 0x10,               //打开
        CLOSE = 0x1F,              //关闭
        DC = 0x21,
        DC_PLUS = 0x22,
        PWM = 0x23,
    }

    public enum NaviPageCMD
    {
        NULL = 0x0,                //空
        OPEN = 0x10,               //打开导航页
        KEY_PROG = 0x11,           //打开光效编程页面->单点光效
        MIX_BUTTOM = 0x12,         //打开光效编程页面->左右灯条
        MIX_ATTACH = 0x13,         //侧边装饰板
        MIX_TOP = 0x14,            //键盘顶部光效
        MIX_ENTER = 0x15,          //Enter键光效
        MIX_CIRCLE = 0x16,         //按键底部光效
        COMBO_KEY_PROG = 0x17,     //组合按键

        SUB_CLOSE = 0x1D,          //小页面开始关闭动画
        SUB_CLOSE_OVER = 0x1E,     //小页面完成动画
        CLOSE = 0x1F,              //关闭
        /// <summary>
        /// OPEN to CLOSE cover 0x10 to 0x1F. The codes from SETTING onward lie above that range,
        /// and NULL (0) and TEST (0xFF) sit at the two ends of the byte range.
        /// </summary>
        SETTING = 0xAA,            //打开自定义页面，供测试人员使用
        FACTORY_RESET = 0xCC,      //恢复出厂设置
        IAP_MODE = 0xDD,           //进入烧写模式
        LANGUAGE = 0xFD,           //语言设置
        ABOUT = 0xFE,              //关于页面

        TEST = 0xff,               //空
    }

    /// <summary>
    /// Five consecutive codes from 0 to 4 with no gaps.
    /// </summary>
    public enum LIGHT_INIT_CMD : int
    {
        MB_INIT_CMD = 0x00,
        MT_INIT_CMD = 0x01,
        ME_INIT_CMD = 0x02,
        MEC_SEQ_INIT_CMD = 0x03,
        EQ_INIT_CMD = 0x04,
    }

    /// <summary>
    /// Four single-byte fields, so the struct is four bytes with no alignment gaps.
    /// </summary>
    public struct LightCfg
    {
        public byte baohe_r;
        public byte baohe_g;
        public byte baohe_b;
        public byte nullA;
    }
}
