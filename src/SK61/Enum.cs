/*
 * Defines the byte-level vocabulary for talking to the SK61 keyboard over its packet protocol.
 * Command enums name the code values, and the *_INDEX enums give the byte offset of each field
 * inside a packet. The *_MODE_CMD enums number the lighting modes, and the page enums number
 * editor-page actions. Every index enum that names PACK_HEAD and MASTER puts them at bytes 0 and
 * 1, with its own fields from byte 2. Where two members share one value, either because one byte
 * position serves two layouts or because a code is shared, Enum.ToString on that value may return
 * either name.
 */
namespace RenraDex.Keyboard.SK61
{
    // 包头
    /*
     * 以下通讯格式由ARM单片机使用。
     * 鼠标、键盘通讯层面
     */
    public enum HEAD_CMD
    {
        /// <summary>
        /// Each of the three values has exactly one bit set (0x02, 0x04, 0x08).
        /// </summary>
        FAST_CONN = 0x02, // 快速连接       [0x04,0x02,MAS,CMD,] 驱动发标准包头 硬件发2字节MAS,CMD
        HAND = 0x04, // 普通数据包 [0x04,0x04,]驱动发标准包头， 硬件发原数据
        MASTER_PROC = 0x08, // 发送MAS和CMD指令[0x04,0x08,MAS,CMD,]，驱动发收都是标准包头
    }
    /// <summary>
    /// Layout of an initialization packet: INIT_MODE is at byte 2, and the total packet count takes
    /// bytes 3-4 because the next offset is two bytes on. The current packet number takes bytes
    /// 5-6, the size of the last packet is at byte 7, and the payload starts at byte 8.
    /// </summary>
    public enum INIT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        INIT_MODE = 2,
        INIT_ALL_PACK_CNT = 3,
        INIT_CUR_PACK_CNT = 5,
        INIT_LAST_PACK_SIZE = 7,
        INIT_DATA = 8,
    }
    /// <summary>
    /// Numbers the lighting sections 0 to 4 in sequence, which are not the INIT_CMD codes for the
    /// same sections: MB_INIT_CMD is 0 while INIT_CMD.MB_INIT is 0x06.
    /// </summary>
    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0, // 主light底部灯光
        MT_INIT_CMD = 1, // 主light面板灯光
        ME_INIT_CMD = 2, // 按键灯光
        MEC_SEQ_INIT_CMD = 3, // 自定义序列步骤
        EQ_INIT_CMD = 4, // 灰度均衡
    }

    /// <summary>
    /// Members are grouped by feature, not in numeric order: ME_SEQ_INIT (0x0a) is listed before
    /// MC_INIT (0x09), and the CRC codes follow INIT_END (0xFE). Only some codes equal the
    /// MASTER_CMD code for the same feature, such as LAYER_KEY_INIT and KEY_LAYER (both 0x0C),
    /// ME_SEQ_INIT and ME_SEQ (both 0x0A) and the three CRC codes. MB_INIT is 0x06 against MB 0x05,
    /// so values cannot in general be cast from one enum to the other.
    /// </summary>
    public enum INIT_CMD
    {
        INIT_START = 0x00, //代表初始化开始

        DEV_INFO = 0xF0, //设备信息


        DEV_INIT = 0x01, //主dev设备选项
        LAYER_KEY_INIT = 0x0C, //*15 shortpress keys
        /// <summary>
        /// The two key maps use adjacent pairs: 0x02 and 0x03 for the M1 keys and their sequences,
        /// 0x04 and 0x05 for M2.
        /// </summary>
        KEY_M1_INIT = 0x02, //*75 key_M1
        KEY_M1_SEQ_INIT = 0x03, //*n key_seq

        KEY_M2_INIT = 0x04, //*75 key_M2
        KEY_M2_SEQ_INIT = 0x05,//*n key_seq


        MB_INIT = 0x06, //主灯光
        MT_INIT = 0x07, //面板灯光
        ME_INIT = 0x08,//按键灯光
        ME_SEQ_INIT = 0x0a,//序列
        MC_INIT = 0x09,//周边灯光
        MA_INIT = 0x0b,//配件灯光
        INIT_END = 0xFE, //代表初始化结束


        KEY_M1_CRC_INIT = 0xc1,//首次连接用key_m1得crc
        KEY_M2_CRC_INIT = 0Xc2,//首次连接用key_m2得crc
        ME_CRC_INIT = 0xc5,//按键背光crc
        DRIVER_SLAVE_TEST = 0xEE//键盘通信回环指令
    }
    /// <summary>
    /// Codes fall into bands: 0x00-0x0C for the device, key and lighting sections (every value in
    /// that range is used), and 0xB1 for battery. Then come 0xC1-0xC5 for CRC checks, 0xCC and 0xDD
    /// for device operations, 0xE1-0xE2 for the USB hook, 0xF1-0xF7 for driver, function and
    /// playback commands, and 0xFE for SAVE_END.
    /// </summary>
    public enum MASTER_CMD
    {
        DRIVER_INIT = 0x00,

        KEY_M1_CRC = 0xc1,//key_m1 crc写入校验
        KEY_M2_CRC = 0xc2,//key_m2 crc写入校验
        ME_CRC = 0xc5, // ME---83磁盘CRC校验指令

        SLAVE_INIT = 0x01,//初始化
        DEV = 0x02, //DEV---设备信息

        KEY_LAYER = 0x0C, //KEY_LAYER_CONFIG---快速按键写入
        KEY = 0x03, //KEY_PROG---快速按键写入
        KEY_SEQ = 0x04, //KEY_SEQ---快速按键序列写入

        MB = 0x05, //MB---底部灯效
        MB_EQ = 0x06,//MB_EQ---底部均衡灯效
        MA = 0x07,//Ma---配件灯效
        MT = 0x08,//MT---面板灯效
        ME = 0x09, //ME---按键灯效
        ME_SEQ = 0x0A, //ME_SEQ---按键灯效序列步骤
        MC = 0x0B,//MC---周边灯效

        BAT = 0xB1,//电池电量

        /// <summary>
        /// HOOK_OP/HOOK_ED, DRIVER_OP/DRIVER_ED and FN_OP/FN_ED each take two consecutive codes,
        /// with the OP member on the lower one.
        /// </summary>
        HOOK_OP = 0xE1,//挂起键盘usb监控
        HOOK_ED = 0xE2,//恢复键盘usb监控

        DRIVER_OP = 0xF1,
        DRIVER_ED = 0xF2,

        FN_OP = 0xF3,//功能启动指令
        FN_ED = 0xF4,//功能关闭指令

        PLAY_NEXT = 0xF5,//功能菜单下一首
        PLAY_PREVIOUS = 0xF6,//功能菜单上一首
        PLAY_PAUSE = 0xF7,//功能菜单播放暂停

        SAVE_END = 0xFE,

        /******************* OP *********************/
        FACTORY_RESET = 0xCC, // 恢复出厂设置
        /// <summary>
        /// FACTORY_RESET (0xCC) and IAP_MODE (0xDD) carry the same values as the NaviPageCMD
        /// members of those names.
        /// </summary>
        IAP_MODE = 0xDD, // 进入 IAP 模式
        /********************************************/
    }
    /// <summary>
    /// Layout of a layer-key packet: the layer number is at byte 2, then the active flag, row and
    /// column at bytes 3-5, in the same order as the first three fields of layer_key_t.
    /// </summary>
    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_LAYER = 2,
        KEY_LAYER1_ACTIVE = 3,
        LAYER_KEY_ROW = 4, // 进入快捷键第一层时，被选定的按键
        LAYER_KEY_COL = 5, // 进入快捷键第一层时，被选定的按键 
    }

    /// <summary>
    /// Layout of a single-key programming packet. Bytes 2-5 are common to all keys (command type,
    /// row, column, key mode), and KEY_ALL_STEP sits at byte 18. From byte 6 three alternative
    /// groups reuse the same positions, so KEY_TYPE, KEY_STEP and MEIDA_BYTE are all 6 and one
    /// packet can hold only one group. The first group follows ModeKeyStruct field for field:
    /// DES_MOUSE_X at 10 and DES_MOUSE_Y at 12 leave two bytes each, the width of its UInt16 mouseX
    /// and mouseY.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_CMD_TYPE = 2,
        KEY_ALL_STEP = 2 + 16,

        /// <summary>
        /// Row comes before column here (3 then 4), as in KEY_LAYER_CONFIG_INDEX, while SEQ_INDEX,
        /// ME_INDEX and MT_INDEX put the column first.
        /// </summary>
        KEY_ROW = 2 + 1,
        KEY_COL = 2 + 2,
        KEY_MODE = 2 + 3,
        // 快捷键类型
        KEY_TYPE = 2 + 4,
        // 目标
        DES_ROW = 2 + 5,
        DES_COL = 2 + 6,
        // 鼠标事件
        DES_MOUSE_BUTTON = 2 + 7,
        DES_MOUSE_X = 2 + 8,
        DES_MOUSE_Y = 2 + 10,
        DES_MOUSE_WHEEL = 2 + 12,

        // 0 模式
        MODE = 2 + 13,
        // 0 间隔
        KEY_HOT_INTERVAL = 2 + 14,


        // 1 序列

        KEY_STEP = 2 + 4,
        /// <summary>
        /// Sequence group: KEY_STEP takes bytes 6-7, followed by the roll flag at 8, a padding byte
        /// at 9 and the roll delay from 10. This is the order of ProgKeyStruct's step, isRoll,
        /// nullA and rollDelay.
        /// </summary>
        KEY_IS_ROLL = 2 + 6,
        PROG_NULL = 2 + 7,
        KEY_ROLL_DELAY = 2 + 8,

        /// <summary>
        /// Media group: four one-byte fields at bytes 6-9, in the same order as the fields of
        /// MediaKeyStruct.
        /// </summary>
        MEIDA_BYTE = 2 + 4,//mediakey占用的字节数
        MEIDA_DATA = 2 + 5,//mediakey的类型
        MEIDA_UP_CLEAR = 2 + 6,//mediakey按下是否恢复功能键(f1-f12)
        MEIDA_NULL = 2 + 7,//mediakey预留位用于四子节对齐

    }
    /// <summary>
    /// Layout of a key-sequence packet. The header holds the mode at 2, the total packet count at
    /// 3-4, this packet's number at 5-6, the step count of the last packet at 7, the key column and
    /// row at 8-9, and the total step count at 10-11. A step record starts at STEP_INTERVAL (12),
    /// and the interval spans bytes 12-15, so the type, column, row and status fall at 16 to 19.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,

        //step1 
        MODE = 2, // 当前模式
        ALL_PACK_CNT = 2 + 1, // 所有步骤包数量
        CUR_PACK_NUM = 2 + 3,
        LAST_PACK_STEP = 2 + 5, // 最后一个包含多少 步骤
        KEY_COL = 2 + 6, // 按键位置
        KEY_ROW = KEY_COL + 1, // 按键位置
        ALL_STEP = 2 + 8,

        //step2
        STEP_INTERVAL = 2 + 10,
        STEP_TYPE = STEP_INTERVAL + 4,
        STEP_COL = STEP_INTERVAL + 5,
        STEP_ROW = STEP_INTERVAL + 6,
        /// <summary>
        /// STEP_MOUSE equals STEP_COL (12 + 5 = 17), so byte 17 of a step has two names.
        /// </summary>
        STEP_MOUSE = STEP_INTERVAL + 5,
        STEP_STATUS = STEP_INTERVAL + 7,
    }
    /// <summary>
    /// Layout of a key-lighting packet: the command is at 2, the step count at 3-4, column and row
    /// at 5-6, the lock flag at 7 and the mode at 8. The custom-color flag and R, G, B follow at
    /// 9-12, then the roll flag at 13. The roll delay takes four bytes (14-17), the width of
    /// ME_CustomStruct.rollDelay, and step data starts at 18.
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        ME_CMD = 2,
        ME_ALL_STEP = 2 + 1,
        KEY_COL = 2 + 3,
        KEY_ROW = 2 + 4,
        IS_LOCK = 2 + 5,
        MODE = 2 + 6,
        IS_CUSTOM_RGB = 2 + 7,
        LED_R = 2 + 8,    // 模式1 2 配置
        LED_G = 2 + 9,
        LED_B = 2 + 10,
        IS_ROLL = 2 + 11, // 模式1 3 配置
        ROLL_DELAY = 2 + 12,
        STEP = 2 + 16,
    }
    /// <summary>
    /// SAVE and CANCEL get 0x11 and 0x12 by counting on from OPEN. Every page enum in this file
    /// uses the same OPEN 0x10 and CLOSE 0x1F pair.
    /// </summary>
    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// Values count up from OPEN: SAVE 0x11, RECORD 0x12, COMPLETE 0x13, MOUSE_HOOK_PAUSE 0x14,
    /// MOUSE_HOOK_RESUME 0x15, APPLY_DELAY 0x16 and CANCEL_DELAY 0x17. ProgModePageCmd gives the
    /// same codes to its SAVE, RECORD, COMPLETE and delay members.
    /// </summary>
    public enum ME_CustomPageCMD
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,
        MOUSE_HOOK_PAUSE,
        MOUSE_HOOK_RESUME,
        APPLY_DELAY,
        CANCEL_DELAY,
        CLOSE = 0x1F,
    }
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 2 + 10, // 溢出10字节 预访问后继内存常用宏
    }
    /// <summary>
    /// Modes run from SINGLE (1) to CUSTOM (5), and 0 has no name.
    /// </summary>
    public enum ME_MODE_CMD
    {
        SINGLE = 1,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM,
    }
    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Bottom-light packet: the mode is at 2, with two-byte speeds at 3-4 and 5-6. Bytes 7-10 hold
    /// either the custom-color flag and R, G, B, or, under the EQ names, the EQ mode, bottom mode,
    /// main gain and spectrum gain, because both sets use the same four offsets.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        SPEED1 = 3,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R = 8,
        G = 9,
        B = 10,
        EQ_MODE = 7,
        EQ_BUTTOM_MODE = 8,
        EQ_MAIN_GAIN = 9,
        EQ_SPEC_GAIN = 10,
    }
    /// <summary>
    /// Nine modes, EQ 1 through WIND 9, one for each settings field of MixButtom.
    /// </summary>
    public enum MB_MODE_CMD
    {
        EQ = 1,
        NORMALLY,
        BREATH,
        GRADIENT,
        STREAM,
        STAR,
        ROLL,
        RIPPLE,
        WIND,
    }
    /// <summary>
    /// This and the other per-mode MB_, MC_ and MA_ page enums define only OPEN and CLOSE.
    /// </summary>
    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    /// <summary>
    /// SET_RECORD_DEVICE (0x01) lies below OPEN and TEST_ADD (0xE0) lies above CLOSE. EQ_EXT_RESET
    /// (0x1E) takes the code that the Mix* pages give to SUB_CLOSE_OVER.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        TEST_ADD = 0xe0,

        SET_RECORD_DEVICE = 0x01,
        EQ_EXT_RESET = 0x1e,

        CLOSE = 0x1F,
    }
    /// <summary>
    /// Panel-light packet: the column and row are at 2-3, the region at 4, the active flag at 5 and
    /// the mode at 6, then R, G, B at 7-9.
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        COL = 2,
        ROW = 3,
        REGION = 4,
        ACTIVE = 5,
        MODE = 6,
        R = 7,
        G = 8,
        B = 9,
    }
    public enum MT_MODE_CMD
    {
        NORMALLY = 1,
        BREATH,
        GRADIENT,
    }
    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Byte 2 has no name, and every field sits one byte later than in MA_INDEX: MODE at 3 instead
    /// of 2, SPEED1 at 4-5, SPEED2 at 6-7, the color flag at 8 and R, G, B at 9-11.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 3,
        SPEED1 = 4,
        SPEED2 = 6,
        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11,
    }
    /// <summary>
    /// Nine modes numbered 1 to 9, in a different order from MixCirclePageCmd. APM_GRADIENT is mode
    /// 1 but MC_APM_GRADIENT is 0x13, so a page code cannot be computed as 0x10 plus the mode.
    /// </summary>
    public enum MC_MODE_CMD
    {
        APM_GRADIENT = 1,
        APM_STREAM,
        BREATH,
        GRADIENT,
        STREAM,
        STAR,
        NORMALLY,
        BLINK,
        APM_REPTILE,
    }
    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// Same offsets as the non-EQ fields of MB_INDEX.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        SPEED1 = 3,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R = 8,
        G = 9,
        B = 10,
    }
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER = 2,

    }
    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2, // BatteryLevel(int)
    }
    public enum BAT_CMD
    {
        STATUS_OP = 0X88,
        STATUS_ED = 0X99,
    }
    public enum FN_CMD_INDEX
    {
        CMD = 2,
    }

    // 编辑页面
    public enum NaviPageCMD
    {
        /// <summary>
        /// NULL (0) lies outside the 0x10-0x1F page band. So do the device operations at 0xCC and
        /// 0xDD and LANGUAGE, ABOUT and TEST at 0xFD-0xFF.
        /// </summary>
        NULL = 0,

        OPEN = 0x10,

        /// <summary>
        /// Counting on from OPEN gives KEY_PROG 0x11, MIX_BUTTOM 0x12, MIX_ATTACH 0x13, MIX_TOP
        /// 0x14, MIX_ENTER 0x15 and MIX_CIRCLE 0x16.
        /// </summary>
        KEY_PROG,
        MIX_BUTTOM,
        MIX_ATTACH,
        MIX_TOP,
        MIX_ENTER,
        MIX_CIRCLE,

        /// <summary>
        /// SUB_CLOSE, SUB_CLOSE_OVER and CLOSE take 0x1D, 0x1E and 0x1F in every Mix* page enum
        /// here.
        /// </summary>
        SUB_CLOSE = 0x1D, // 关闭子页面(准备状态)
        SUB_CLOSE_OVER = 0x1E, // 关闭子页面(结束状态)
        CLOSE = 0x1F, // 下发主窗口关闭指令

        /******************* OP *********************/
        FACTORY_RESET = 0xCC, // 恢复出厂设置
        IAP_MODE = 0xDD, // 进入 IAP 模式
        /********************************************/
        LANGUAGE = 0xFD,
        ABOUT = 0xFE,

        TEST = 0xFF,
    }
    // PDF--0个页面 快捷键

    // PDF--1个页面 MixButtom
    public enum MixButtomPageCmd
    {

        OPEN = 0x10,

        /// <summary>
        /// The sub-pages run from MB_EQ (0x11) to MB_WIND (0x19), but not in MB_MODE_CMD order.
        /// NORMALLY is mode 2 while MB_NORMALLY is 0x15, so pages and modes have to be matched by
        /// name.
        /// </summary>
        MB_EQ,
        MB_BREATH,
        MB_STREAM,
        MB_STAR,
        MB_NORMALLY,
        MB_GRADIENT,
        MB_ROLL,
        MB_RIPPLE,
        MB_WIND,

        SUB_CLOSE = 0x1D, // 关闭子页面(准备状态)
        SUB_CLOSE_OVER = 0x1E, // 关闭子页面(结束状态)
        CLOSE = 0x1F, // 下发主窗口关闭指令

        /// <summary>
        /// DC is 0x21, DC_PLUS is 0x22 and PWM is DC_PLUS + 1 = 0x23, all above CLOSE.
        /// </summary>
        DC = 0x21,
        DC_PLUS = 0x22,
        PWM = DC_PLUS + 1
    }

    // PDF--2个页面 我的键盘
    public enum MixAttachPageCmd
    {

        OPEN = 0x10,

        /// <summary>
        /// Each value is 0x10 plus the MA_MODE_CMD value of the same name: RIPPLE 1 gives 0x11 and
        /// LASER 2 gives 0x12.
        /// </summary>
        MA_RIPPLE,
        MA_LASER,

        SUB_CLOSE = 0x1D, // 关闭子页面(准备状态)
        SUB_CLOSE_OVER = 0x1E, // 关闭子页面(结束状态)
        CLOSE = 0x1F, // 下发主窗口关闭指令
    }

    // PDF--3个页面 周围灯光
    public enum MixCirclePageCmd
    {
        OPEN = 0x10,

        MC_APM_STREAM,
        MC_STREAM,
        MC_APM_GRADIENT,
        MC_BREATH,
        MC_GRADIENT,
        MC_STAR,
        MC_NORMALLY,
        MC_BLINK,
        MC_APM_REPTILE,

        SUB_CLOSE = 0x1D, // 关闭子页面(准备状态)
        SUB_CLOSE_OVER = 0x1E, // 关闭子页面(结束状态)
        CLOSE = 0x1F, // 下发主窗口关闭指令
    }

    // PDF--4个页面 it-sheet
    public enum MixTopPageCmd
    {
        OPEN = 0x10,

        /// <summary>
        /// NORMALLY 0x11, BREATH 0x12 and GRADIENT 0x13 each equal 0x10 plus the matching
        /// MT_MODE_CMD value.
        /// </summary>
        NORMALLY,
        BREATH,
        GRADIENT,

        RESET = 0x1B, // 复位
        SELECTOR_RETURN = 0x1C, // 选择器返回

        SUB_CLOSE = 0x1D, // 关闭子页面(准备状态)
        SUB_CLOSE_OVER = 0x1E, // 关闭子页面(结束状态)
        CLOSE = 0x1F, // 下发主窗口关闭指令
    }

    // PDF--5个页面 按键背光
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,

        /// <summary>
        /// SINGLE through RIPPLE take 0x11 to 0x14, which is 0x10 plus the ME_MODE_CMD value (AREA:
        /// 0x10 + 2 = 0x12). PROG then falls at 0x15, the number this rule would give CUSTOM (5).
        /// </summary>
        SINGLE,
        AREA,
        LAZER,
        RIPPLE,

        /// <summary>
        /// PROG is 0x15; SAVE, CANCEL, SUB_CLOSE_SAVE and SUB_CLOSE_NOSAVE fill 0x16-0x19 up to RESET.
        /// </summary>
        PROG,
        SAVE,
        CANCEL,
        SUB_CLOSE_SAVE,
        SUB_CLOSE_NOSAVE,
        RESET = 0x1A, // 复位
        LOCK = 0x1B, // 锁定
        SELECTOR_RETURN = 0x1C, // 选择器返回
        SUB_CLOSE = 0x1D, // 关闭子页面(准备状态)
        SUB_CLOSE_OVER = 0x1E, // 关闭子页面(结束状态)
        CLOSE = 0x1F, // 下发主窗口关闭指令
    }


    // PDF--6个页面 关于
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID = 0x11,
        CLOSE = 0x1F, // 下发主窗口关闭指令
    }



    // 键盘全键位配置
    public enum FullKeyProgPageCmd
    {

        OPEN = 0x10,

        /// <summary>
        /// MOD, PROG and MEDIA count on from OPEN to 0x11-0x13. RESET, LOCK and SELECTOR_RETURN are
        /// pinned lower here (0x15-0x17) than in the Mix* pages.
        /// </summary>
        MOD,
        PROG,
        MEDIA,
        RESET = 0x15, // 复位
        LOCK = 0x16, // 锁定
        SELECTOR_RETURN = 0x17, // 选择器返回

        SUB_CLOSE = 0x1D, // 关闭子页面(结束状态)
        SUB_CLOSE_OVER = 0x1E, // 关闭子页面(结束状态)
        CLOSE = 0x1F, // 下发主窗口关闭指令
    }

    // 键盘快捷键配置
    public enum KeyLayerPageCmd
    {

        /// <summary>
        /// KeyLayerPageCmd, ModModePageCmd and MediaModePageCmd share the same four codes: OPEN
        /// 0x10, SAVE 0x11, CANCEL 0x12 and CLOSE 0x1F.
        /// </summary>
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F, // 下发主窗口关闭指令
    }

    // 键盘组合键配置
    public enum ModModePageCmd
    {

        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F, // 下发主窗口关闭指令
    }

    // 键盘单个键配置
    public enum ProgModePageCmd
    {

        OPEN = 0x10,
        SAVE = 0x11,

        /// <summary>
        /// RECORD and COMPLETE count on from SAVE to 0x12 and 0x13, leaving 0x14 and 0x15 unnamed
        /// before APPLY_DELAY.
        /// </summary>
        RECORD, // 记录

        COMPLETE, // 结束(完成)

        APPLY_DELAY = 0x16, // 落键延时应用
        CANCEL_DELAY = 0x17, // 落键延时取消

        CLOSE = 0x1F, // 下发主窗口关闭指令

    }

    public enum MediaModePageCmd
    {

        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1F, // 下发主窗口关闭指令
    }
    public enum power_mode_t
    {
        /// <summary>
        /// Only bit 0x10 (POWER_MODE_BIT) separates HIGH_POWER_MODE (0x00) from LOW_POWER_MODE
        /// (0x10). POWER_INVALID (0xF0) also has that bit set, so a mask test alone cannot tell it
        /// from low power. LOW_POWER_MODE and POWER_MODE_BIT share one value.
        /// </summary>
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00, // 高功耗模式 not LOW_POWER_MODE
        LOW_POWER_MODE = 0x10, // 低功耗模式
        POWER_MODE_BIT = 0x10,
    }
    public enum conn_mode_t
    {
        USB_MODE = 0x0F,// 不是 BLE_MODE
        BLE_MODE1 = 0x00,// 不是 BLE_MODE2
        BLE_MODE2 = 0x01,
        //当此位为3后向MASTER_INIT写入0或1为BLE_MODE1或BLE_MODE2

    }
}
