/*
 * Defines the numbers and data shapes for a keyboard's byte-packet protocol. The *_INDEX enums
 * give positions inside a packet, with the head at 0 and the command at 1. The *_CMD and
 * *_page_cmd enums give command codes, and the structs hold device, lighting and key settings.
 * Nothing here runs; the enums can be cast to int to name a packet byte or a page action. Several
 * index enums give two names one number, so one position carries different fields under different
 * names. The structs nest: key_t and combo_key_t each hold a media_key_t, mod_key_t and
 * prog_key_t, and mix_buttom and MixCircle hold one light record per effect.
 */
using System;

namespace RenraDex.Keyboard.MOON65
{
    /// 配置索引
    public enum MONITOR_CFG_INDEX
    {
        /// <summary>
        /// Each value is a packet position: head at 0, command at 1, then one setting per position
        /// from 2 to 12.
        /// </summary>
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令
        MODE = 2,
        BRIGHT = 3,             //单键亮度
        EQ_SPEC_MODE = 4,       //光谱特效
        /// <summary>
        /// PIC_FIX shares 4 with EQ_SPEC_MODE, and PIC_LOOP_DELAY shares 5 with EQ_SPEC_SPEED.
        /// Casting 4 or 5 back to this enum therefore cannot say which name was meant, and a switch
        /// that lists both names of a pair as cases does not compile.
        /// </summary>
        PIC_FIX = 4,            //图片适应方式
        EQ_SPEC_SPEED = 5,      //光谱速度
        PIC_LOOP_DELAY = 5,     //图片循环延时（ms）
        EQ_DROP_SPEED = 6,      //落下速度
        EQ_BACK_MODE = 7,       //背光模式
        EQ_BACK_R = 8,           //背光R
        EQ_BACK_G = 9,          //背光G
        EQ_BACK_B = 10,         //背光B
        EQ_BACK_GRADIENT_SPEED = 11,    //背光渐变速度
        EQ_BACK_STREAM_SPEED = 12,      //背光流动速度
    }

    /// <summary>
    /// Values 1 to 4 match me_mode_t, and they follow me_page_cmd's order SINGLE, AREA, LAZER,
    /// RIPPLE (0x11 to 0x14). CUSTOM = 5 has no me_mode_t counterpart.
    /// </summary>
    public enum ME_MODE_CMD
    {
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5,
    }

    /// <summary>
    /// NONE is 0, so default(MM_MODE_CMD) and a zeroed byte both read as NONE. EQ and PIC share
    /// their prefixes with the EQ_ and PIC_ positions in MONITOR_CFG_INDEX.
    /// </summary>
    public enum MM_MODE_CMD
    {
        EQ = 1,
        PIC = 2,
        NONE = 0,
    }

    /// 图片帧
    public enum MONITOR_PIC_INDEX
    {
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令
        FRAME_CNT = 2,
        FRAME_CUR_PACK_CNT = 1,
        TYPE = 4,
        FRAME_IS_HEAD = 5,
        FRAME_IS_END = 6,
        FRAME_ALL_PACK_CNT = 7,
        FRAME_DATA = 3,
        FRAME_REMAIN_DATA_SIZE = 9,
        PIC_UID = 10,
        GIF_DELAY = 12,
    }

    /// <summary>
    /// ALL_DATA_START and ALL_DATA_GET at 7 and 8 pair the same way PROG_CMD pairs
    /// PROG_ALL_DATA_START and PROG_ALL_DATA_GET at 5 and 6.
    /// </summary>
    public enum MT_CMD
    {
        SINGLE = 1,
        ROW = 2,
        WASD = 3,
        ARROW = 4,
        ALL_SET = 5,
        ALL_RESET = 6,
        ALL_DATA_START = 7,
        ALL_DATA_GET = 8,
    }

    public enum MT_INDEX
    {
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令
        CMD_TYPE = 2,
        COL = 3,
        ROW = 4,
        /// <summary>
        /// ACTIVE, MODE, A, R, G and B at 5 to 10 follow the field order of mt_led (actived, mode)
        /// and then mt_light (a, r, g, b), one position per byte field.
        /// </summary>
        ACTIVE = 5,
        MODE = 6,
        A = 7,
        R = 8,
        G = 9,
        B = 10,
    }

    /// <summary>
    /// mt_led holds records named normally and breath only; GRADIENT = 3 has no record of its own
    /// there.
    /// </summary>
    public enum MT_MODE_CMD
    {
        NORMALLY = 1,
        BREATH = 2,
        GRADIENT = 3,
    }

    /// <summary>
    /// Holds thirteen mc_light records, one for each effect entry of mc_page_cmd (0x11 to 0x1d),
    /// but in a different order. Map them by name, not by position: apmStream pairs with
    /// MC_APM_STREAM = 0x11, and breath with MC_BREATH = 0x14.
    /// </summary>
    public struct MixCircle
    {
        public byte mode;
        public byte nullA;

        public mc_light breath;
        public mc_light gradient;
        public mc_light stream;
        public mc_light star;
        public mc_light apmGradient;
        public mc_light apmStream;
        public mc_light normally;
        public mc_light blink;
        public mc_light apm_reptile;
        public mc_light timer;
        public mc_light bump;
        public mc_light lazer;
        public mc_light horse;
    }

    /// <summary>
    /// OPEN 0x10 and the closing codes 0xfd, 0xfe and 0xff are the same numbers mc_page_cmd uses.
    /// </summary>
    public enum MixMonitorPageCmd
    {
        OPEN = 0x10,
        SUB_CLOSE = 0xfd,
        SUB_CLOSE_OVER = 0xfe,
        CLOSE = 0xff,
    }

    /// <summary>
    /// Set and reset come in pairs at 1–2 and 3–4, and the bulk transfer is split into
    /// ALL_DATA_START then ALL_DATA_GET at 5 and 6.
    /// </summary>
    public enum PROG_CMD
    {
        PROG_SINGE_SET = 1,
        PROG_SINGE_RESET = 2,
        PROG_ALL_SET = 3,
        PROG_ALL_RESET = 4,
        PROG_ALL_DATA_START = 5,
        PROG_ALL_DATA_GET = 6,
        // The ME page's lock, reset and idle rows (MixEnterViewModel); their numbers go on from the list.
        PROG_LOCK_UNLOCK = 7,
        PROG_RESET_KEY = 8,
        PROG_SET_IDLE = 9,
    }

    public enum SEQ_INDEX
    {
        PACK_HEAD = 0,          //包头
        MASTER = 1,             //命令
        SEQ_CMD = 2,
        /// <summary>
        /// ALL_PACK_CNT at 3 and CUR_PACK_NUM at 5 leave two positions each, and LAST_PACK_STEP
        /// ends the header at 7. INIT_INDEX in the Mix64 namespace uses the same 3, 5, 7 layout.
        /// </summary>
        ALL_PACK_CNT = 3,
        CUR_PACK_NUM = 5,
        LAST_PACK_STEP = 7,

        KEY_COL = 8,
        KEY_ROW = 9,
        /// <summary>
        /// ALL_STEP spans 10–11 and STEP_INTERVAL runs from 12 up to STEP_TYPE at 16, so the
        /// per-step fields begin at 16.
        /// </summary>
        ALL_STEP = 10,
        STEP_INTERVAL = 12,
        STEP_TYPE = 16,
        STEP_COL = 17,
        STEP_ROW = 18,
        /// <summary>
        /// STEP_MOUSE shares 17 with STEP_COL, so the number 17 alone cannot tell which of the two
        /// fields is meant.
        /// </summary>
        STEP_MOUSE = 17,
        STEP_STATUS = 19,
    }

    /// <summary>
    /// Differs from AboutPageCmd in the Mix64 namespace only by LAG_TEST at 0x12.
    /// </summary>
    public enum about_page_cmd
    {
        OPEN = 0x10,
        COPY_ID = 0x11,
        LAG_TEST = 0x12,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// Same names and numbers as CBKTrigPageCmd in the Mix64 namespace. 0x14 and 0x15 are not used.
    /// </summary>
    public enum cbk_trig_page_cmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,

        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLEAR = 0x18,
        NEXT = 0x19,

        MOD = 0x1a,
        PROG = 0x1b,
        MEDIA = 0x1c,

        SELECTOR_RETURN = 0x1d,

        CLOSE = 0x1f,
    }

    /// <summary>
    /// 0x13 is not used, and IMPORT and EXPORT sit above CLOSE at 0x20 and 0x21, so a 0x10–0x1f
    /// range check leaves them out.
    /// </summary>
    public enum combo_key_prog_page_cmd
    {
        OPEN = 0x10,

        ADD = 0x11,
        DEL = 0x12,

        SAVE = 0x14,
        CLEAR = 0x15,

        CHANGE = 0x16,

        SELECTOR_OPEN = 0x1b,
        SELECTOR_RETURN = 0x1c,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1e,
        CLOSE = 0x1f,

        IMPORT = 0x20,
        EXPORT = 0x21,
    }

    /// <summary>
    /// crc_value, all_step, nullA and key_cnt take 4 + 2 + 1 + 1 = 8 bytes. key is a reference, so
    /// default(combo_key_prog_t) leaves it null, and nothing in the struct ties key_cnt to
    /// key.Length.
    /// </summary>
    public struct combo_key_prog_t
    {
        public uint crc_value;
        public ushort all_step;
        public byte nullA;
        public byte key_cnt;
        public combo_key_t[] key;
    }

    /// <summary>
    /// Same field order as CBKStruct in the Mix64 namespace. The five uint trig_key_row fields give
    /// 5 × 32 = 160 bits, running from the one marked left to the one marked right.
    /// </summary>
    public struct combo_key_t
    {
        public byte is_actived;


        //按下键
        public byte mode;

        public media_key_t media;
        public uint trig_key_row0;  //left
        public uint trig_key_row1;
        public uint trig_key_row2;
        public uint trig_key_row3;
        public uint trig_key_row4;  //right

        //执行命令
        public mod_key_t mod;
        public prog_key_t prog;
    }


    /// <summary>
    /// USB_MODE is 0x0f, while the two BLE modes are 0x00 and 0x01. default(conn_mode_t) is
    /// therefore BLE_MODE1, not USB_MODE.
    /// </summary>
    public enum conn_mode_t
    {
        USB_MODE = 0x0f,

        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01,
    }

    /// <summary>
    /// Ten single-byte settings; a separate type from DevCfg in the Mix64 namespace, with different
    /// fields.
    /// </summary>
    public struct dev_cfg_t
    {
        public byte dev_mode;
        public byte is_low_power;        //非低电量模式（防止闪烁等功能出现bug）
        public byte keyMemNum;
        public byte key_delay;
        public byte cbk_actived;
        public byte is_win_lock;
        public byte wireless_sleep;
        public byte sleep_delay;
        public byte light_sleep;
        public byte is_fn_alt_swap;
    }

    /// <summary>
    /// Gathers fields named like ones in dev_cfg_t (dev_mode, keyMemNum, is_win_lock) and
    /// light_cfg_t (sw_bright, circle_bright and the *_actived flags). As value types, each struct
    /// keeps its own copy, so a change to one is not seen in the other.
    /// </summary>
    public struct fn_data_t
    {
        public byte dev_mode;
        public byte keyMemNum;
        public byte is_win_lock;
        public byte sw_bright;
        public byte circle_bright;
        public byte light_sync_actived;
        public byte buttom_actived;
        public byte top_actived;
        public byte enter_actived;
        public byte circle_actived;
        public byte circle_sync_actived;
        public byte monitor_actived;
        public byte mb_mode;
        public byte mc_mode;
    }

    /// <summary>
    /// Same names and numbers as FullKeyProgPageCmd in the Mix64 namespace. 0x14 and 0x1a to 0x1c
    /// are not used.
    /// </summary>
    public enum full_key_prog_page_cmd
    {
        OPEN = 0x10,
        MOD = 0x11,
        PROG = 0x12,
        MEDIA = 0x13,

        RESET = 0x15,
        LOCK = 0x16,

        SELECTOR_RETURN = 0x17,
        IMPORT = 0x18,
        EXPORT = 0x19,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1e,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// crc_value and all_step take 4 + 4 = 8 bytes, the same 8 as FKP_OFFSET.INIT_STRUCT_OFFSET in
    /// the Mix64 namespace. key is a two-dimensional array that default(full_key_prog_t) leaves
    /// null.
    /// </summary>
    public struct full_key_prog_t
    {
        public uint crc_value;
        public uint all_step;

        public key_t[,] key;
    }

    /// <summary>
    /// Three bytes, then channel, then a four-byte addr: the same layout as G24_Config in the Mix64
    /// namespace.
    /// </summary>
    public struct g24_config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public uint addr;
    }
    public enum key_layer_page_cmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1f
    }

    /// <summary>
    /// Same numbers as KEY_MODE in the Mix64 namespace. MOD = 0 makes default(key_mode_t) the
    /// ordinary mode.
    /// </summary>
    public enum key_mode_t
    {
        MOD = 0, //常规模式
        PROG = 1, //编程模式
        MEDIA = 2, //媒体模式
    }

    /// <summary>
    /// mode is a byte holding a key_mode_t number. media, mod and prog are all stored side by side
    /// whatever mode holds.
    /// </summary>
    public struct key_t
    {
        public byte mode;
        public byte locked;

        public media_key_t media;
        public mod_key_t mod;
        public prog_key_t prog;
    }

    public enum key_type_t
    {
        KEY = 0,
        MOUSE = 1,
    }

    /// <summary>
    /// is_actived, row and col follow KEY_LAYER_CONFIG_INDEX's order at positions 3, 4 and 5.
    /// </summary>
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;
    }

    /// <summary>
    /// Eighteen single-byte settings. The mt_ and me_ speeds here are bytes, while DevCfg stores
    /// meArgbSpeed and meSpreadSpeed as ushort.
    /// </summary>
    public struct light_cfg_t
    {
        public byte baohe_r;
        public byte baohe_g;
        public byte baohe_b;
        public byte sw_bright;
        public byte dynamic_brightness;
        public byte light_sync_actived;
        public byte buttom_actived;
        public byte top_actived;
        public byte enter_actived;
        public byte enter_entire;
        public byte circle_actived;
        public byte circle_bright;
        public byte circle_sync;
        public byte monitor_actived;
        public byte mt_breath_speed;
        public byte mt_gradient_speed;
        public byte me_argb_speed;
        public byte me_spread_speed;
    }

    /// <summary>
    /// 0x13 is not used. APPLAY sits between ADD and DELETE at 0x12.
    /// </summary>
    public enum mb_asso_page_cmd
    {
        OPEN = 0x10,
        ADD = 0x11,
        APPLAY = 0x12,
        DELETE = 0x14,
        CLEAR = 0x15,
        MOVE_UP = 0x16,
        MOVE_DOWN = 0x17,
        SELECTOR_OPEN = 0x1b,
        SELECTOR_RETURN = 0x1c,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1e,
        CLOSE = 0x1f,

    }

    public struct mb_associate
    {
        public byte mode;
    }

    /// <summary>
    /// Like the other single-effect page enums below, this holds only OPEN at 0x10 and CLOSE at
    /// 0x1f.
    /// </summary>
    public enum mb_blink_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_breath_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_bump_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_cross_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_donut_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// mode and back_mode are one byte each; back_speed and spec_style are two bytes each, six
    /// bytes in all.
    /// </summary>
    public struct mb_eq
    {
        public byte mode;
        public byte back_mode;
        public ushort back_speed;
        public ushort spec_style;
    }

    /// <summary>
    /// SET_RECORD_DEVICE and the two STYLE_ values sit below OPEN at 0x1 to 0x3, and TEST_ADD sits
    /// above CLOSE at 0xe0, so a 0x10–0x1f range check leaves them out.
    /// </summary>
    public enum mb_eq_page_cmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x1,

        STYLE_DYANMIC = 0x2,
        STYLE_SLOW = 0x3,

        EQ_EXT_RESET = 0x1e,

        CLOSE = 0x1f,
        TEST_ADD = 0xe0,
    }

    public enum mb_fps_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_gradient_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }


    public enum mb_helix_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_ladder_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// Ends with the same six fields as mc_light, preceded by dir and nullA. The two are distinct
    /// types, so a value of one cannot be assigned to the other.
    /// </summary>
    public struct mb_light
    {
        public byte dir;
        public byte nullA;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
        public ushort speed2;
    }

    public enum mb_love_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_moba_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_normally_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }
    /// <summary>
    /// The 23 effect entries run from 0x11 to 0x27, passing 0x1d to 0x1f, and MB_BUMP takes 0x1f,
    /// the value other page enums use for CLOSE. The closing codes here therefore sit at 0xed to
    /// 0xef.
    /// </summary>
    public enum mb_page_cmd
    {
        OPEN = 0x10,
        MB_EQ = 0x11,
        MB_BREATH = 0x12,
        MB_STREAM = 0x13,
        MB_STAR = 0x14,
        MB_NORMALLY = 0x15,
        MB_GRADIENT = 0x16,
        MB_ROLL = 0x17,
        MB_RIPPLE = 0x18,
        MB_WIND = 0x19,
        MB_WAVE = 0x1a,
        MB_LADDER = 0x1b,
        MB_RAIN = 0x1c,
        MB_ASSOCIATE = 0x1d,
        MB_CROSS = 0x1e,
        MB_BUMP = 0x1f,
        MB_WV = 0x20,
        MB_ROTATION = 0x21,
        MB_BLINK = 0x22,
        MB_DONUT = 0x23,
        MB_LOVE = 0x24,
        MB_MOBA = 0x25,
        MB_FPS = 0x26,
        MB_HELIX = 0x27,

        SUB_CLOSE = 0xed,
        SUB_CLOSE_OVER = 0xee,
        CLOSE = 0xef,
    }
    public enum mb_rain_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_ripple_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_roll_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_rotation_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_star_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_stream_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_wave_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_wind_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mb_wv_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_apm_gradient_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_apm_reptile_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_apm_stream_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_blink_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_breath_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_bump_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_gradient_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_horse_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_lazer_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// isCustomRGB, r, g and b are one byte each, followed by two ushort speeds: eight bytes.
    /// </summary>
    public struct mc_light
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
        public ushort speed2;
    }

    public enum mc_normally_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// The effect entries end at 0x1d, and the closing codes use 0xfd to 0xff, as MixMonitorPageCmd
    /// does.
    /// </summary>
    public enum mc_page_cmd
    {
        OPEN = 0x10,
        MC_APM_STREAM = 0x11,
        MC_STREAM = 0x12,
        MC_APM_GRADIENT = 0x13,
        MC_BREATH = 0x14,
        MC_GRADIENT = 0x15,
        MC_STAR = 0x16,
        MC_NORMALLY = 0x17,
        MC_BLINK = 0x18,
        MC_APM_REPTILE = 0x19,
        MC_TIMER = 0x1a,
        MC_BUMP = 0x1b,
        MC_LAZER = 0x1c,
        MC_HORSE = 0x1d,

        SUB_CLOSE = 0xfd,
        SUB_CLOSE_OVER = 0xfe,
        CLOSE = 0xff,
    }

    public enum mc_star_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_stream_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    public enum mc_timer_page_cmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// SAVE, RECORD, COMPLETE, APPLY_DELAY and CANCEL_DELAY have the same numbers as in
    /// prog_key_page_cmd. The mouse hook pair fills 0x14 and 0x15, which prog_key_page_cmd leaves
    /// empty.
    /// </summary>
    public enum me_custom_page_cmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        MOUSE_HOOK_PAUSE = 0x14,
        MOUSE_HOOK_RESUME = 0x15,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,

        CLOSE = 0x1f,
    }

    /// <summary>
    /// Eight single-byte fields: lock and mode, two named null bytes, then a custom-colour flag and
    /// its r, g and b.
    /// </summary>
    public struct me_key_t
    {
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;
        public byte is_custom_rgb;
        public byte r;
        public byte g;
        public byte b;
    }

    public enum me_mode_t
    {
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
    }

    public enum me_normal_page_cmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1f
    }
    /// <summary>
    /// SINGLE to RIPPLE at 0x11 to 0x14 follow the order of me_mode_t's 1 to 4. 0x15 to 0x17 are
    /// not used.
    /// </summary>
    public enum me_page_cmd
    {
        OPEN = 0x10,
        SINGLE = 0x11,
        AREA = 0x12,
        LAZER = 0x13,
        RIPPLE = 0x14,
        IMPORT = 0x18,
        EXPORT = 0x19,
        RESET = 0x1a,
        LOCK = 0x1b,
        SELECTOR_RETURN = 0x1c,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1e,
        CLOSE = 0x1f,
    }

    public enum me_single_page_cmd
    {
        OPEN = 0x10,

        SAVE = 0x11,

        CANCEL = 0x12,
        CLOSE = 0x1f,
    }

    public enum media_key_page_cmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1f,
    }

    public struct media_key_t
    {
        public byte index;
        public byte data;
    }

    /// <summary>
    /// The 21 mb_light fields plus associate and eq give 23 members, one for each effect entry of
    /// mb_page_cmd from 0x11 to 0x27. Their order differs from the command order, so map them by
    /// name.
    /// </summary>
    public struct mix_buttom
    {
        public byte mode;
        public mb_associate associate;
        public mb_eq eq;
        public mb_light normally;

        public mb_light breath;
        public mb_light gradient;
        public mb_light stream;
        public mb_light star;
        public mb_light roll;
        public mb_light ripple;
        public mb_light wind;
        public mb_light wave;
        public mb_light ladder;
        public mb_light rain;
        public mb_light cross;
        public mb_light bump;
        public mb_light wv;
        public mb_light rotation;
        public mb_light blink;
        public mb_light donut;
        public mb_light love;
        public mb_light moba;
        public mb_light fps;
        public mb_light helix;
    }

    /// <summary>
    /// crc_value, nullA, entireMode and entireCustomRGB take 4 + 2 + 1 + 1 = 8 bytes, and entireR,
    /// entireG, entireB and nullB add 4 more. default(mix_enter_t) leaves key null.
    /// </summary>
    public struct mix_enter_t
    {
        public uint crc_value;
        public ushort nullA;
        public byte entireMode;
        public byte entireCustomRGB;

        public byte entireR;
        public byte entireG;
        public byte entireB;
        private byte nullB;
        public me_key_t[,] key;
    }

    /// <summary>
    /// led is a two-dimensional array of mt_led that default(mix_top) leaves null.
    /// </summary>
    public struct mix_top
    {
        public mt_led[,] led;
    }

    public enum mm_eq_page_cmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x1,

        EQ_EXT_RESET = 0x1e,

        CLOSE = 0x1f,
        TEST_ADD = 0xe0,
    }

    /// <summary>
    /// Uses 0xed to 0xef for the closing codes, as mb_page_cmd does, although its entries stop at
    /// 0x12.
    /// </summary>
    public enum mm_page_cmd
    {
        OPEN = 0x10,
        MM_EQ = 0x11,
        MM_PIC = 0x12,

        SUB_CLOSE = 0xed,
        SUB_CLOSE_OVER = 0xee,
        CLOSE = 0xef,
    }

    public enum mod_key_page_cmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1f,
    }

    /// <summary>
    /// Field order and widths match KEY_PROG_INDEX from KEY_TYPE at 9 to KEY_HOT_INTERVAL at 17.
    /// The two-byte ms_x and ms_y fill 11–12 and 13–14, and ms_button reuses the row position at
    /// 10.
    /// </summary>
    public struct mod_key_t
    {
        public byte type;
        public byte key_row;
        public byte key_col;
        public byte ms_button;
        public ushort ms_x;
        public ushort ms_y;
        public byte ms_wheel;
        public byte mode;
        public ushort interval;
    }

    /// <summary>
    /// Of the structs in this file, only mt_led and mt_light carry [Serializable]. Serializers that
    /// require the attribute accept these two but not mix_top, which holds them.
    /// </summary>
    [Serializable]
    public struct mt_led
    {
        public byte actived;
        public byte mode;
        public mt_light normally;
        public mt_light breath;
    }

    [Serializable]
    public struct mt_light
    {
        public byte a;
        public byte r;
        public byte g;
        public byte b;
    }

    public enum mt_normally_page_cmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,

        CLOSE = 0x1f,
    }
    /// <summary>
    /// 0x14 to 0x17 and 0x1a are not used. RESET sits at 0x1b, where other page enums often put
    /// SELECTOR_OPEN.
    /// </summary>
    public enum mt_page_cmd
    {
        OPEN = 0x10,
        NORMALLY = 0x11,
        BREATH = 0x12,
        GRADIENT = 0x13,

        IMPORT = 0x18,
        EXPORT = 0x19,
        RESET = 0x1b,
        SELECTOR_RETURN = 0x1c,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1e,
        CLOSE = 0x1f,
    }

    /// <summary>
    /// Page entries run from 0x11 to 0x18. FACTORY_RESET 0xcc and IAP_MODE 0xdd carry the same
    /// numbers as MASTER_CMD's FACTORY_RESET and IAP_MODE in the Mix64 namespace. NULL = 0 is what
    /// default(nvai_page_cmd) holds.
    /// </summary>
    public enum nvai_page_cmd
    {
        NULL = 0x00,

        OPEN = 0x10,

        KEY_PROG = 0x11,
        MIX_BUTTOM = 0x12,
        MIX_ATTACH = 0x13,
        MIX_TOP = 0x14,
        MIX_ENTER = 0x15,
        MIX_CIRCLE = 0x16,
        COMBO_KEY_PROG = 0x17,
        MIX_PIC = 0x18,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER = 0x1e,
        CLOSE = 0x1f,

        SETTING = 0xaa,
        FACTORY_RESET = 0xcc,
        IAP_MODE = 0xdd,
        LANGUAGE = 0xfd,
        ABOUT = 0xfe,
        TEST = 0xff,
    }

    /// <summary>
    /// POWER_MODE_BIT and LOW_POWER_MODE are both 0x10 and HIGH_POWER_MODE is 0x00, so masking a
    /// byte with POWER_MODE_BIT gives one of the two modes: 0x13 &amp; 0x10 is 0x10, while 0x03
    /// &amp; 0x10 is 0x00. Because two names share 0x10, ToString on that value cannot be relied on
    /// to return either one.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xf0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10,
    }

    /// <summary>
    /// Same numbers as the matching entries of me_custom_page_cmd. 0x14 and 0x15 are not used here.
    /// </summary>
    public enum prog_key_page_cmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,

        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,

        CLOSE = 0x1f,
    }
    /// <summary>
    /// step, is_roll, is_combo, roll_delay, nullB and nullC take 2 + 1 + 1 + 2 + 1 + 1 = 8 bytes,
    /// followed by six private uint fields of 24 bytes. The two-byte step matches KEY_PROG_INDEX's
    /// KEY_STEP spanning 9–10.
    /// </summary>
    public struct prog_key_t
    {
        public ushort step;
        public byte is_roll;
        public byte is_combo;
        public ushort roll_delay;
        public byte nullB;
        public byte nullC;

        private uint data0;
        private uint data1;
        private uint data2;
        private uint data3;
        private uint data4;
        private uint data5;
    }

    public enum setting_page_cmd
    {
        OPEN = 0x10,

        CLOSE = 0x1f
    }
}
