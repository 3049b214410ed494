/*
 * Declares byte positions and command codes for a packet protocol, with no methods. MASTER_CMD
 * gives the codes that identify a packet kind, and INIT_CMD reuses five of them while giving
 * literal codes to the rest. The *_INDEX enums give byte positions inside each packet, with
 * PACK_HEAD 0 and MASTER 1 where named. Several index enums give one position more than one name
 * through expressions such as TRIG + 1, so values are not unique. Because INIT_CMD reads
 * MASTER_CMD and ME_OFFSET reads CRC_INDEX, changing those values moves their dependents.
 */
using System;

namespace RenraDex.Keyboard.MOON65
{
    #region Enum

    #region INIT
    /// <summary>
    /// 初始化命令
    /// </summary>
    public enum INIT_CMD
    {
        /// <summary>
        /// Only these five members follow MASTER_CMD: 0xC1, 0xC2, 0xC3, 0xC5, and 0xC6 by increment
        /// from ME_CRC. The others are literals that need not equal same-named MASTER_CMD codes;
        /// for example, MB_INIT is 6 while MASTER_CMD.MB is 5.
        /// </summary>
        KEY_M1_CRC_INIT = (int)MASTER_CMD.KEY_M1_CRC,
        KEY_M2_CRC_INIT = (int)MASTER_CMD.KEY_M2_CRC,
        CBK_M1_CRC_INIT = (int)MASTER_CMD.CBK_CRC,
        ME_CRC_INIT = (int)MASTER_CMD.ME_CRC,
        MONITOR_PIC_CRC_INIT = (int)MASTER_CMD.MONITOR_PIC_CRC,
        INIT_START = 0,
        INFO_INIT = 0xF0,
        G24_INIT = 15,
        LIGHT_INIT = 17,

        /// <summary>
        /// The implicit members here are KEY_M1_SEQ_INIT 3, KEY_M2_INIT 4, KEY_M2_SEQ_INIT 5,
        /// CBK_M1_SEQ_INIT 14, MT_INIT 7, ME_INIT 8 and MC_INIT 9. Nothing is 10, and no two
        /// members share a value.
        /// </summary>
        DEV_INIT = 1,
        LAYER_KEY_INIT = 12,
        KEY_M1_INIT = 2,
        KEY_M1_SEQ_INIT,
        KEY_M2_INIT,
        KEY_M2_SEQ_INIT,
        CBK_M1_INIT = 13,
        CBK_M1_SEQ_INIT,
        MB_INIT = 6,
        MT_INIT,
        ME_INIT,
        MC_INIT,
        MA_INIT = 11,
        MONITOR_PIC_INIT = 16,
        MONITOR_CFG_INIT = 18,
        INIT_END = 0xFE,

        DRIVER_SLAVE_TEST = 0xEE,
    }
    /// <summary>
    /// 初始化数据偏移
    /// </summary>
    public enum INIT_INDEX
    {
        /// <summary>
        /// INIT_ALL_PACK_CNT 3 and INIT_CUR_PACK_CNT 5 each span two positions, and
        /// INIT_LAST_PACK_SIZE takes one at 7. Payload bytes start at INIT_DATA 8.
        /// </summary>
        PACK_HEAD = 0x00,
        MASTER,
        INIT_MODE,
        INIT_ALL_PACK_CNT,
        INIT_CUR_PACK_CNT = 5,
        INIT_LAST_PACK_SIZE = 7,

        INIT_DATA = 8,
    }


    /// <summary>
    /// 设备信息数据命令协议
    /// </summary>
    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM = 2,
        DI_ROM_VER = 8
    }
    #endregion

    #region LIGHT
    /// <summary>
    /// 灯光页面协议
    /// </summary>
    public enum LIGHT_CFG_INDEX
    {
        /// <summary>
        /// Counting from MASTER 1: BAOHE_R 2 to B 4, SW_BRIGHT 5, DYN_BRIGHT 6 and LIGHT_SYNC 7.
        /// Then come BUTTOM_ACTIVED 8 through CIRCLE_ACTIVED 12, CIRCLE_BRIGHT 13,
        /// CIRCLE_SYNC_ACTIVED 14, MONITOR_ACTIVED 15 and the four speeds 16–19. Inserting a member
        /// shifts every later position.
        /// </summary>
        PACK_HEAD = 0x00,
        MASTER,

        //原来的包合逻辑被废弃，这里不再发送，只作为全局灯光状态使用 v4.1.25
        BAOHE_R = 0x02,
        BAOHE_G,
        BAOHE_B,

        SW_BRIGHT,
        DYN_BRIGHT,

        LIGHT_SYNC,
        BUTTOM_ACTIVED,
        TOP_ACTIVED,
        ENTER_ACTIVED,
        ENTER_ENTIRE,
        CIRCLE_ACTIVED,
        CIRCLE_BRIGHT,
        CIRCLE_SYNC_ACTIVED,

        //显示器联动状态
        MONITOR_ACTIVED,

        MT_BREATH_SPEED,
        MT_GRADIENT_SPEED,
        ME_ARGB_SPEED,
        ME_SPREAD_SPEED,
    }
    #region 全灭功能相关协议
    /// <summary>
    /// 灯光状态配置包格式
    /// </summary>
    public enum LIGHT_INIT_CMD
    {
        /// <summary>
        /// With no explicit values the members are 0–4 in order, and default(LIGHT_INIT_CMD) is
        /// MB_INIT_CMD.
        /// </summary>
        MB_INIT_CMD,
        MT_INIT_CMD,
        ME_INIT_CMD,
        MEC_SEQ_INIT_CMD,
        EQ_INIT_CMD
    }
    #endregion
    #endregion

    #region MB
    /// <summary>
    /// Buttom 模式
    /// </summary>
    public enum MB_MODE_CMD
    {
        /// <summary>
        /// Implicit increments give NORMALLY 2 through LOVE 20, then MOBA 21, FPS 22 and HELIX 23;
        /// DARK is pinned at 0xFE.
        /// </summary>
        NONE = 0,
        EQ,//音响模式接管

        NORMALLY,
        BREATH,
        GRADIENT,
        STREAM,
        STAR,
        ROLL,
        RIPPLE,
        WIND,
        WAVE,
        LADDER,
        RAIN,
        ASSOCIATE,
        CROSS,
        BUMP,
        WV,
        ROTATION,
        BLINK,
        DONUT,
        LOVE,

        //增加战术竞技
        MOBA,
        FPS,

        HELIX,
        DARK = 0xFE,
    }

    /// <summary>
    /// Buttom 命令偏移
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE,

        //不同类型的数据包占用不同的协议量，但这几个数据肯定是有的
        DIR = 0x3,
        SPEED1 = 0x04,
        SPEED2 = 0x06,
        IS_CUSTOM_RGB = 0x08,
        R = 0x9,
        G = 0xA,
        B = 0xB,

        /// <summary>
        /// EQ_MODE is defined as IS_CUSTOM_RGB, so the EQ members take positions 8–11, the same as
        /// IS_CUSTOM_RGB, R, G and B. Moving IS_CUSTOM_RGB moves them too, and a switch cannot
        /// label both names of one value.
        /// </summary>
        EQ_MODE = IS_CUSTOM_RGB,
        EQ_BUTTOM_MODE,
        EQ_MAIN_GAIN,
        EQ_SPEC_GAIN,
    }
    #endregion

    #region MOON MC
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
        TIMER,
        BUMP,
        LAZER,
        HORSE
    }

    /// <summary>
    /// Position 2 has no name and MODE is 3. The speed, custom-RGB and color positions (4, 6, 8,
    /// 9–11) equal MB_INDEX's.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE = 0x3,

        SPEED1 = 0x04,
        SPEED2 = 0x06,
        IS_CUSTOM_RGB = 0x08,
        R = 0x9,
        G = 0xA,
        B = 0xB,
    }
    #endregion

    #region MOON MA
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER,
    }

    /// <summary>
    /// There is no DIR here, so each field after MODE sits one below MB_INDEX: SPEED1 3, SPEED2 5,
    /// IS_CUSTOM_RGB 7, R/G/B 8–10.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        MODE = 0x2,

        SPEED1 = 0x03,
        SPEED2 = 0x05,
        IS_CUSTOM_RGB = 0x07,
        R = 0x8,
        G = 0x9,
        B = 0xA,
    }
    #endregion

    #region ME
    /// <summary>
    /// ME MODE
    /// </summary>
    public enum ME_MODE
    {
        SINGLE = 0x01,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM
    }

    /// <summary>
    /// ME 命令偏移
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD = 0,
        MASTER,

        ME_CMD,

        /// <summary>
        /// Positions 3 and 4 are unnamed. From KEY_COL 5 the implicit run ends at ROLL_DELAY 14,
        /// with the column before the row.
        /// </summary>
        KEY_COL = 0x05,
        KEY_ROW,
        IS_LOCK,
        MODE,
        IS_CUSTOM_RGB,
        LED_R,
        LED_G,
        LED_B,
        IS_ROLL,
        ROLL_DELAY,
    }

    /// <summary>
    /// 与初始化连包时的偏移相关
    /// </summary>
    public enum ME_OFFSET
    {
        /// <summary>
        /// CRC_VALUE is 3, so this is 0x10 − 3 = 13.
        /// </summary>
        INIT_STRUCT_OFFSET = 0x10 - (int)CRC_INDEX.CRC_VALUE,//crc32偏移
    }
    #endregion

    #region Monitor
    /// <summary>
    /// 显示器命令偏移
    /// </summary>
    public enum PIC_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,

        FRAME_CNT = 0x02,//配置命令时表示添加帧个数，图片包表示当前帧，播放设置表示总数
        /// <summary>
        /// Increments from FRAME_CNT 2 give 3 here, then TYPE 4 through FRAME_DATA 8.
        /// FRAME_REMAIN_DATA_SIZE is pinned at 9.
        /// </summary>
        FRAME_CUR_PACK_CNT,//当前帧包偏移
        TYPE,//第三位含义：0-添加帧个数， 1-显示图片 2-图片包
        FRAME_IS_HEAD,
        FRAME_IS_END,
        FRAME_ALL_PACK_CNT,
        FRAME_DATA,//指向00前四个字节则表示第0帧
        FRAME_REMAIN_DATA_SIZE = 9,

        //显示图片偏移
        PIC_UID = 10,
        /// <summary>
        /// 10 + 2 = 12, leaving positions 10–11 for PIC_UID.
        /// </summary>
        GIF_DELAY = PIC_UID + 2,
    }

    /// <summary>
    /// 显示器播放偏移（公屏区有多层，播放方式属于公屏区设置））
    /// </summary>
    public enum PIC_CFG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,

        IS_FIX,//为 0 指不固定，1指固定，GIF中才会用到
        LOOP_DELAY,//为0表示永久循环，在增加不固定选项时这里意多层级，当<= 0 时，表示永久循环
    }
    #endregion

    #region ProgMode
    /// <summary>
    /// 设备按键编程数据协议
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,

        KEY_CMD_TYPE,
        KEY_MEM,
        KEY_ALL_STEP,
        /// <summary>
        /// KEY_ALL_STEP 4 to KEY_ROW 6 spans two positions. Then KEY_COL 7, KEY_MODE 8, KEY_TYPE 9,
        /// DES_ROW 10 and DES_COL 11 follow, with the row before the column.
        /// </summary>
        KEY_ROW = 0x06,
        KEY_COL,
        KEY_MODE,
        KEY_TYPE,
        DES_ROW,
        DES_COL,

        //鼠标数据位
        DES_MOUSE_BUTTON = DES_ROW,
        /// <summary>
        /// The mouse fields overlay the key target: button 10, X 11, Y 13 and wheel 15. This gives
        /// X and Y two positions each, and the wheel stops below MODE 0x10.
        /// </summary>
        DES_MOUSE_X = DES_COL,
        DES_MOUSE_Y = DES_MOUSE_X + 2,
        DES_MOUSE_WHEEL = DES_MOUSE_Y + 2,

        MODE = 0x10,
        KEY_HOT_INTERVAL,

        //RGB数据位
        KEY_STEP = KEY_TYPE,
        /// <summary>
        /// KEY_STEP shares 9 with KEY_TYPE and this shares 11 with DES_COL, leaving 9–10 for the
        /// step. KEY_IS_COMBO_MODE 12 and KEY_ROLL_DELAY 13 follow.
        /// </summary>
        KEY_IS_ROLL = DES_COL,
        KEY_IS_COMBO_MODE,
        KEY_ROLL_DELAY,

        //媒体功能数据位
        MEIDA_BYTE = KEY_TYPE,
        /// <summary>
        /// The media fields reuse 9, 10, 11 and 12; MEIDA_NULL equals KEY_IS_COMBO_MODE.
        /// </summary>
        MEIDA_DATA = DES_ROW,
        MEIDA_UP_CLEAR = DES_COL,
        MEIDA_NULL = KEY_IS_COMBO_MODE,
    }
    #endregion

    #region cbk mode
    /// <summary>
    /// callback配置项
    /// </summary>
    public enum CBK_CFG_INDEX
    {
        /// <summary>
        /// ALL_STEP 3 spans two positions before CNT 5. From TRIG 8 onward each member equals its
        /// KEY_PROG_INDEX counterpart: MODE 8, MOD_TYPE 9, MOD_DES_ROW 10, mouse 11/13/15, MOD_MODE
        /// 16 and MOD_HOT_INTERVAL 17.
        /// </summary>
        PACK_HEAD = 0x00,
        MASTER,
        CMD = 0x02,
        ALL_STEP = 0x03,
        CNT = 0x05,
        NUM = 0x6,
        ACTIVED = 7,
        TRIG = 8,

        MODE = TRIG,
        MOD_TYPE = TRIG + 1,

        MOD_DES_ROW = TRIG + 2,
        MOD_DES_COL = TRIG + 3,

        MOD_DES_MOUSE_BUTTON = TRIG + 2,
        MOD_DES_MOUSE_X = TRIG + 3,
        MOD_DES_MOUSE_Y = TRIG + 5,
        MOD_DES_MOUSE_WHEEL = TRIG + 7,

        MOD_MODE = TRIG + 8,
        MOD_HOT_INTERVAL = TRIG + 9,

        //单键RGB公用属性
        PROG_STEP = TRIG + 1,
        /// <summary>
        /// PROG_STEP 9 and this 11 leave 9–10 for the step. KEY_IS_COMBO_MODE becomes 12 and
        /// PROG_ROLL_DELAY 13, matching the KEY_PROG_INDEX equivalents.
        /// </summary>
        PROG_IS_ROLL = TRIG + 3,
        KEY_IS_COMBO_MODE,
        PROG_ROLL_DELAY,

        //媒体功能数据位
        MEIDA_BYTE = TRIG + 1,
        /// <summary>
        /// Counting from MEIDA_BYTE 9, this is 10 and MEIDA_UP_CLEAR is 11.
        /// </summary>
        MEIDA_DATA,
        MEIDA_UP_CLEAR,
    }
    /// <summary>
    /// callback配置命令
    /// </summary>
    public enum CBK_CMD
    {
        /// <summary>
        /// Codes 1–8 follow declaration order.
        /// </summary>
        CBK_TRIG1_SET = 0x01,
        CBK_TRIG2_SET,

        CBK_SET,
        CBK_REMOVE,
        CBK_IMPORT,
        CBK_IMPORT_START,
        CBK_IMPORT_GET,
        CBK_CLEAR,
    }
    #endregion

    #region 辅助协议
    #region 通用命令

    /// <summary>
    /// 连接模式时的辅助功能命令
    /// </summary>
    public enum FAST_CONN_CMD_INDEX
    {
        FC_LOW_POWER_ACTIVE = 2,
        FC_LIGHT_SYNC_ACTIVE,
        FC_MB_ACTIVE,
        FC_MB_MODE,
        FC_EQ_SPEC_COUNT,
        FC_EQ_SPEC_STYLE,
        FC_MONITOR_ACTIVED,
        FC_MONITOR_MODE,
        FC_MONITOR_SPEC_CNT,
    }

    /// <summary>
    /// FN 组合键状态数据偏移
    /// </summary>
    public enum FN_CMD_INDEX
    {
        /// <summary>
        /// MC_SYNC_ACTIVED aliases CIRCLE_ACTIVED at 11, and later members count on from it:
        /// MONITOR_ACTIVED 12, MB_MODE 13, MC_MODE 14. KEY_MEM_NUM 3 and WIN_LOCK 4 are not at
        /// their DEV_INDEX positions (4 and 7).
        /// </summary>
        DEV_MODE = 2,
        KEY_MEM_NUM,
        WIN_LOCK,
        SW_BRIGHT,
        CIRCLE_BRIGHT,
        LIGHT_SYNC_ACTIVED,
        BUTTOM_ACTIVED,
        TOP_ACTIVED,
        ENTER_ACTIVED,
        CIRCLE_ACTIVED,
        MC_SYNC_ACTIVED = CIRCLE_ACTIVED,
        MONITOR_ACTIVED,
        MB_MODE,
        MC_MODE,
    }

    /// <summary>
    /// 2.4G 配置数据偏移
    /// </summary>
    public enum G24_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        CHANNEL,
    }

    //中断包命令
    public enum HEAD_CMD
    {
        /// <summary>
        /// Each member is a different single bit from 0x02 to 0x80, so no two overlap under a mask;
        /// 0x01 has no name.
        /// </summary>
        DEV_INFO = 0x10,
        FAST_CONN = 0x2,
        FAST_CONN_2 = 0x80,
        HAND = 0x4,
        MASTER_PROC = 8,
        PIC = 0x20,
        MONITOR_SPEC = 0x40,
    }

    /// <summary>
    /// 配置页面命令
    /// </summary>
    public enum SettingPageCmd
    {
        /// <summary>
        /// RESTART 0x33 makes RESTART_TEST 0x34.
        /// </summary>
        OPEN = 0x0F,
        CLOSE = 0x28,
        RESTART = 0x33,
        RESTART_TEST,
    }

    /// <summary>
    /// 配置页直接读取的信息偏移
    /// </summary>
    public enum DEV_INDEX
    {
        /// <summary>
        /// Positions 0–11 with no gaps, from DEV_MODE 2 to IS_FN_ALT_SWAP 11.
        /// </summary>
        PACK_HEAD = 0x00,
        MASTER,
        DEV_MODE,
        IS_LOW_POWER,
        KEY_MEM_NUM,
        KEY_DELAY,
        CBK_ACTIVED,
        WIN_LOCK,
        WIRELESS_SLEEP,
        SLEEP_DELAY,
        LIGHT_SLEEP,
        IS_FN_ALT_SWAP
    }
    #endregion

    #region CRC

    /// <summary>
    /// crc32
    /// </summary>
    public enum CRC_INDEX
    {
        /// <summary>
        /// 灯层编号
        /// </summary>
        CRC_LAYER = 2,
        /// <summary>
        /// crc32起始
        /// </summary>
        CRC_VALUE = 3,
    }
    #endregion

    #region CbkKeyLayer
    /// <summary>
    /// 按键层配置数据偏移
    /// </summary>
    public enum KEY_LAYER_CONFIG_INDEX
    {
        /// <summary>
        /// LAYER_KEY_ROW 4 comes before LAYER_KEY_COL 5.
        /// </summary>
        PACK_HEAD = 0X00,
        MASTER,
        KEY_LAYER,
        KEY_LAYER1_ACTIVE,
        LAYER_KEY_ROW,
        LAYER_KEY_COL
    }

    #endregion
    #endregion

    #region synchro
    /// <summary>
    /// 同步命令
    /// </summary>
    public enum MASTER_CMD
    {
        /// <summary>
        /// Every value in this enum is distinct. FRAME_ADD 19 makes FRAME_DATA 20 and FRAME_SAVE
        /// 21, and 22 is unnamed.
        /// </summary>
        MONITOR_PIC_CFG = 18,
        MONITOR_PIC_DEL = 23,

        //监视器图片数据包
        MONITOR_PIC_FRAME_ADD = 19,
        MONITOR_PIC_FRAME_DATA,
        MONITOR_PIC_FRAME_SAVE,
        MONITOR_PIC_FRAME_CHECK = 24,
        MONITOR_PIC_FRAME_CHECK_OK = 25,

        MONITOR_EQ = 26,

        //key层的20个按键内容是否与运行内存不一致
        KEY_M1_CRC = 0xC1,
        //自定义
        KEY_M2_CRC = 0xC2,
        //callback层自定义
        CBK_CRC = 0xC3,
        //ME模式层
        ME_CRC = 0xC5,
        //监测器图片
        MONITOR_PIC_CRC,

        DRIVER_INIT = 0,

        DEV = 2,
        LIGHT_CFG = 17,
        KEY_LAYER = 12,
        KEY = 3,
        /// <summary>
        /// Implicit: KEY_SEQ 4, CBK_SEQ 14, MB_EQ 6, MA 7, MT 8, ME 9, ME_SEQ 10 and MC 11, which
        /// lies just below KEY_LAYER 12.
        /// </summary>
        KEY_SEQ,
        //callback
        CBK = 13,
        CBK_SEQ,
        MB = 5,
        MB_EQ,
        MA,
        MT,
        ME,
        ME_SEQ,
        MC,

        //2.4G 切换
        G24_SET = 15,
        ASSOCIATE_CMD = 0xAB,

        BAT = 0xB1,
        HOOK_OP = 0xE1,
        HOOK_ED = 0xE2,
        DRIVER_OP = 0xF1,
        DRIVER_ED = 0xF2,

        FN_OP = 0xF3,
        FN_ED = 0xF4,
        PLAY_NEXT = 0xF5,
        PLAY_PREVIOUS = 0xF6,
        PLAY_PAUSE = 0xF7,
        SAVE_END = 0xFE,

        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        LAG_TEST = 0xDE
    }
    #endregion

    #region BAT
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2,
        BAT_STATE,
    }

    public enum BAT_STATE
    {
        /// <summary>
        /// With no explicit values these are 0–2, so default(BAT_STATE) is WIRELESS.
        /// </summary>
        WIRELESS,
        CHRG,
        STDBY
    }
    #endregion

    #region Associate
    public enum ASSOCIATE_CMD_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        IS_FORCE_SET,//按键初始化是否强制关闭。初始化时是，其他情况否
        ASSOCIATE_MODE,
    }
    #endregion
    #endregion
}
