/*
 * Defines the SK98 keyboard's packet byte positions, initialisation step codes, settings page
 * command codes and the structs that hold lighting and key settings. Each *_INDEX enum numbers the
 * positions inside one packet kind, with PACK_HEAD at 0 and MASTER at 1. Several index enums give
 * one number more than one name, because the bytes after a mode or type byte follow different
 * layouts; an index alone therefore does not say which field it is. Every page command enum uses
 * 0x10 for OPEN and 0x1f for CLOSE.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace RenraDex.Keyboard.SK98
{
    #region INIT

    #region INIT_COMMON_CMD枚举
    /// <summary>
    /// Values are set out of declaration order, so use the numbers and not the order: MB_INIT is 6,
    /// MT_INIT and ME_INIT count on to 7 and 8, MC_INIT is 9, ME_SEQ_INIT 10, MA_INIT 11,
    /// LAYER_KEY_INIT 12 and INDICATOR_INIT 13. The CRC members reuse the MASTER_CMD codes 0xc1,
    /// 0xc2 and 0xc5.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = MASTER_CMD.KEY_M1_CRC,
        KEY_M2_CRC_INIT = MASTER_CMD.KEY_M2_CRC,
        ME_CRC_INIT = MASTER_CMD.ME_CRC,

        INIT_START = 0,
        DEV_INFO = 0xf0,
        DEV_INIT = 1,
        LAYER_KEY_INIT = MASTER_CMD.KEY_LAYER,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT,
        KEY_M2_INIT,
        /// <summary>
        /// Counting on from KEY_M1_INIT = 0x02 makes this 5; a member added after it without a
        /// value would get 6 and clash with MB_INIT.
        /// </summary>
        KEY_M2_SEQ_INIT,

        MB_INIT = 0x06,
        MT_INIT,
        ME_INIT,
        ME_SEQ_INIT = 10,
        MC_INIT = 9,
        MA_INIT = 11,
        INDICATOR_INIT = 13,

        INIT_END = 0xfe,

        //设备测试
        DRIVER_SLAVE_TEST = 0xee,
    };
    #endregion
   
    #region INIT_INDEX
    /// <summary>
    /// The counters at 3 and 5 are each followed by an unnamed position, so the current packet sits
    /// at 5, the last packet size at 7, and INIT_DATA at 8 is where the payload starts.
    /// </summary>
    public enum INIT_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        INIT_MODE,
        INIT_ALL_PACK_CNT,///总包数
        INIT_CUR_PACK_CNT = 5,//当前包
        INIT_LAST_PACK_SIZE = 7,
        INIT_DATA,
    };
    #endregion

    #region KEY_LAYER_CONFIG_INDEX
    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        KEY_LAYER,
        KEY_LAYER1_ACTIVE,
        LAYER_KEY_ROW,
        LAYER_KEY_COL,
    };
    #endregion
    #region KEY_WINDOWS_CONFIG_INDEX
    /// <summary>
    /// From 6 on, the same numbers carry three layouts: mapping (KEY_TYPE to KEY_HOT_INTERVAL),
    /// macro (KEY_STEP, KEY_IS_ROLL, KEY_ROLL_DELAY) and media (MEIDA_*). Because values are
    /// shared, Enum.ToString on a cast number may return any of the names with that value.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        KEY_CMD_TYPE,

        KEY_ALL_STEP = 18,
        /////bit3取出KEY_TYPE bit42取出HEAD_CMD
        KEY_ROW = 3,//--目标建--////KEY_MEM_HEAD KEY_MEM_MOD
        KEY_COL,
        KEY_MODE,
        KEY_TYPE,
        DES_ROW,
        DES_COL,
        /// <summary>
        /// The mapping positions equal 6 plus the ModeKeyStruct field offset: type 0→6, keyRow 1→7,
        /// mouseButton 3→9, the two-byte mouseX 4→10 and mouseY 6→12, mouseWheel 8→14, mode 9→15,
        /// interval 10→16.
        /// </summary>
        DES_MOUSE_BUTTON = 9,
        DES_MOUSE_X,
        DES_MOUSE_Y = 12,
        DES_MOUSE_WHEEL = 14,
        MODE = 15,         //true时,MOD按下不能按其他键
        KEY_HOT_INTERVAL = 16,

        KEY_STEP = 6,
        KEY_IS_ROLL = 8,
        PROG_NULL,
        KEY_ROLL_DELAY = 10,

        MEIDA_BYTE = 6,
        MEIDA_DATA = 7,
        MEIDA_UP_CLEAR = 8,
        MEIDA_NULL = 9,
    };
    #endregion

    #region SEQ_INDEX
    /// <summary>
    /// The pack counters sit at 3, 5 and 7 as in INIT_INDEX, the key at 8 and 9, and the step
    /// fields start at 16. STEP_MOUSE shares 17 with STEP_COL, so that position holds either a key
    /// column or mouse data.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        MODE,
        //bit6取出PACK_CMD
        ALL_PACK_CNT,
        CUR_PACK_NUM = 5,
        LAST_PACK_STEP = 7,
        //bit 8定义为列帧号，0-发包数据，1-确认控制
        KEY_COL,
        KEY_ROW,
        ALL_STEP,
        STEP_INTERVAL = 12,

        STEP_TYPE = 16,//- //STEP_KEY=0
        STEP_COL = 17,//d_addr//0
        STEP_ROW = 18,//0
        STEP_MOUSE = 17,
        STEP_STATUS = 19,

    };
    #endregion

    #region INDICATOR_INIT
    public struct indicator_led_t
    {
        public byte nullA;

        public byte r;
        public byte g;
        public byte b;
    }
    /// <summary>
    /// When the struct is marshaled, ByValArray with SizeConst 6 inlines six 4-byte indicator_led_t
    /// entries, 24 bytes. The managed array is a reference, so a default indicator_t has led null.
    /// </summary>
    public struct indicator_t
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public indicator_led_t[] led;
    }

    #region INDICATOR_INDEX
    public enum INDICATOR_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        INDEX,
        ACTIVE,
        MODE,
        R,
        G,
        B,
    };
    #endregion
    #endregion

    #region LIGHT_INIT
    #region LIGHT_INIT_CMD
    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0,
        MT_INIT_CMD,
        ME_INIT_CMD,
        MEC_SEQ_INIT_CMD,
        EQ_INIT_CMD,
    };
    #endregion
    #endregion

    #endregion

    #region OTHER

    public struct layer_key_t
    {
        public byte is_actived;//此键是否可用///row = 255不可用
        public byte row;
        public byte col;
        public byte nullA;
    }

    #region SOUND
    /// <summary>
    /// Adds a read-only IsPlaying to INotifyPropertyChanged; whether a change of IsPlaying raises
    /// PropertyChanged is up to each implementer.
    /// </summary>
    public interface ISoundPlayer : INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }
    #endregion

    #region NAVI_PAGE_CMD
    /// <summary>
    /// KEY_PROG to MIX_CIRCLE count on from OPEN as 0x11 to 0x16. FACTORY_RESET and IAP_MODE share
    /// 0xcc and 0xdd with MASTER_CMD, and ABOUT and TEST count on from LANGUAGE 0xfd to 0xfe and
    /// 0xff.
    /// </summary>
    public enum NaviPageCMD
    {
        NULL = 0,
        OPEN = 0x10,
        KEY_PROG,
        MIX_BUTTOM,
        MIX_ATTACH,
        MIX_TOP,
        MIX_ENTER,
        MIX_CIRCLE,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE,

        FACTORY_RESET = 0xcc,
        IAP_MODE = 0xdd,
        LANGUAGE = 0xfd,
        ABOUT,
        TEST,
    };
    #endregion

    #region KEY
    #region MOD_KEY
    /// <summary>
    /// Sequential layout with natural alignment puts mouseX at byte 4, mouseY at 6 and interval at
    /// 10, 12 bytes in all; reordering the fields moves these offsets.
    /// </summary>
    public struct ModeKeyStruct
    {
        public byte type;
        public byte keyRow;
        public byte keyCol;
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;
    };
    #endregion

    #region KEY_STRUCT
    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
        public MediaKeyStruct media;
    };

    /// <summary>
    /// crcValue and allStep are two 4-byte fields ahead of key. key is a rectangular array held by
    /// reference, so a default value has it null.
    /// </summary>
    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    };
    #endregion

    #region FULL_KEY_PROG_PAGE_CMD
    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,
        MOD,
        PROG,
        MEDIA,

        RESET = 0x15,
        LOCK,
        SELECTOR_RETURN,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE,
    };
    #endregion

    #region KEY_LAYER_PAGE_CMD
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1f,
    };
    #endregion

    #region MOD_MODE_PAGE_CMD
    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1f,
    };
    #endregion

    #region PROG_MODE_PAGE_CMD
    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,

        APPLY_DELAY = 0x16,
        CANCEL_DELAY,

        CLOSE = 0x1f,
    };
    #endregion

    #region MEDIA_MODE_PAGE_CMD
    public enum MediaModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1f,
    };
    #endregion
    #endregion

    #region MA
    #region MA_INDEX
    /// <summary>
    /// SPEED1 at 3 and SPEED2 at 5 are each followed by an unnamed position, then IS_CUSTOM_RGB is
    /// at 7 and R, G, B are at 8 to 10.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD = 0,
        MASTER,

        MODE = 2,
        SPEED1 = 3,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R = 8,
        G = 9,
        B = 10,
    }
    #endregion

    #region MA_MODE_CMD
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER,
    }
    #endregion

    #region MA_ATTACH_PAGE_CMD
    /// <summary>
    /// MA_RIPPLE and MA_LASER minus OPEN give 1 and 2, which are the MA_MODE_CMD values RIPPLE and
    /// LASER.
    /// </summary>
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE,
    };
    #endregion

    #region MA_RIPPLE_PAGE_CMD
    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MA_LASER_PAGE_CMD
    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion
    #endregion
    #region MB
    #region MB_INDEX
    /// <summary>
    /// EQ_MODE to EQ_SPEC_GAIN reuse positions 7 to 10, which IS_CUSTOM_RGB and R, G, B also name,
    /// so an EQ packet and a colour packet read those bytes differently.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD = 0,
        MASTER,

        MODE = 2,
        SPEED1 = 3,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R = 8,
        G = 9,
        B = 10,

        EQ_MODE = 7,
        EQ_BUTTOM_MODE,
        EQ_MAIN_GAIN,
        EQ_SPEC_GAIN,
    }

    #endregion

    #region MB_MODE_CMD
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
    #endregion

    #region MB_STRUCT
    /// <summary>
    /// Byte offsets are mode 0, buttomMode 1, stream_speed 2, spec_speed 4 and spec_count 6, then
    /// main_gain and six signed gains at 7 to 13, 14 bytes in all; each gain ranges from -128 to
    /// 127.
    /// </summary>
    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;
        public ushort stream_speed;
        public ushort spec_speed;
        public byte spec_count;
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    };

    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    };

    public struct MB_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    };

    public struct MB_Light
    {
        public ushort speed1;
        public ushort speed2;
    };

    public struct MixButtom
    {
        public byte mode;
        public byte nullA;

        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient;
        public MB_Light stream;
        public MB_Light star;
        public MB_Light roll;
        public MB_Light ripple;
        public MB_Light wind;
    };
    #endregion

    #region MIX_BUTTOM_PAGE_CMD
    /// <summary>
    /// The sub-page order differs from MB_MODE_CMD, so subtracting OPEN does not give the mode:
    /// MB_BREATH is 0x12 but BREATH is 3.
    /// </summary>
    public enum MixButtomPageCmd
    {
        OPEN = 0x10,
        MB_EQ,
        MB_BREATH,
        MB_STREAM,
        MB_STAR,
        MB_NORMALLY,
        MB_GRADIENT,
        MB_ROLL,
        MB_RIPPLE,
        MB_WIND,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE,
    };
    #endregion

    #region MB_EQ_PAGE_CMD
    /// <summary>
    /// SET_RECORD_DEVICE 0x01 and TEST_ADD 0xe0 lie outside the 0x10 to 0x1f run, and EQ_EXT_RESET
    /// takes 0x1e, the value other page enums use for SUB_CLOSE_OVER.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x01,
        EQ_EXT_RESET = 0x1e,
        CLOSE = 0x1f,
        TEST_ADD = 0xe0,
    };
    #endregion

    #region MB_BREATH_PAGE_CMD
    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MB_GRADIENT_PAGE_CMD
    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MB_STREAM_PAGE_CMD
    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MB_STAR_PAGE_CMD
    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MB_NORMALLY_PAGE_CMD
    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MB_ROLL_PAGE_CMD
    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MB_RIPPLE_PAGE_CMD
    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MB_WIND_PAGE_CMD
    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion
    #endregion

    #region MT
    #region MT_INDEX
    /// <summary>
    /// COL at 2 comes before ROW at 3, the reverse of KEY_LAYER_CONFIG_INDEX.
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD = 0,
        MASTER,

        COL = 2,
        ROW = 3,
        REGION = 4,
        ACTIVE,
        MODE,
        R,
        G,
        B,
    }
    #endregion
    #region MT_MODE_CMD
    public enum MT_MODE_CMD
    {
        NORMALLY = 1,
        BREATH,
        GRADIENT,
    }
    #endregion

    #region MT_STRUCT
    public struct MT_Light
    {
        public byte r;
        public byte g;
        public byte b;
    };

    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    };

    public struct MixTop
    {
        public MT_Led[,] led;
    };
    #endregion

    #region MIX_TOP_PAGE_CMD
    /// <summary>
    /// NORMALLY, BREATH and GRADIENT minus OPEN give 1, 2 and 3, which are the MT_MODE_CMD values.
    /// </summary>
    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY,
        BREATH = 0x12,
        GRADIENT,

        RESET = 0x1B,
        SELECTOR_RETURN,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE,
    };
    #endregion

    #region MT_NORMALLY_PAGE_CMD
    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    };
    #endregion
    #endregion

    #region ME
    #region ME_INDEX
    /// <summary>
    /// ME_ALL_STEP at 3 is followed by an unnamed position, then the key sits at 5 and 6, the lock,
    /// mode, colour and roll settings at 7 to 14, and step data starts at 18.
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        ME_CMD,
        ME_ALL_STEP,

        KEY_COL = 5,
        KEY_ROW,
        IS_LOCK,
        MODE,
        IS_CUSTOM_RGB,
        LED_R,
        LED_G,
        LED_B,
        IS_ROLL,
        ROLL_DELAY,

        STEP = 18,
    }

    #endregion
    #region MODE_CMD
    public enum ME_MODE_CMD
    {
        SINGLE = 1,
        AREA,
        LAZER,
        RIPPLE,

        CUSTOM,
    }
    #endregion

    #region ME_OFFSET
    public enum ME_OFFSET
    {
        //命令结构体起始
        INIT_STRUCT_OFFSET = 12,
    }
    #endregion

    #region ME_KEY_STRUCT
    /// <summary>
    /// nullA and nullB sit between mode and isCustomRGB, so isCustomRGB is byte 4 here but position
    /// 9 in ME_INDEX.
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
    };
    #endregion

    #region MIX_ENTER_PAGE_CMD
    /// <summary>
    /// SINGLE to PROG minus OPEN give 1 to 5, which matches ME_MODE_CMD with PROG in the place of
    /// CUSTOM.
    /// </summary>
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE,
        AREA,
        LAZER,
        RIPPLE,
        PROG,

        RESET = 0x1a,
        LOCK,
        SELECTOR_RETURN,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE,
    };
    #endregion

    #region ME_SINGLE_PAGE_CMD
    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    };
    #endregion

    #region ME_NORMAL_PAGE_CMD
    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    };
    #endregion

    #region ME_CUSTOM_PAGE_CMD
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
    };
    #endregion
    #endregion

    #region MC
    #region MC_INDEX
    /// <summary>
    /// Every field sits one position later than in MA_INDEX: MODE at 3, SPEED1 at 4, SPEED2 at 6,
    /// and R to B at 9 to 11.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD = 0,
        MASTER,

        MODE = 3,
        SPEED1 = 4,
        SPEED2 = 6,
        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11,
    }
    #endregion

    #region MC_MODE_CMD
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
        APM_REPTILE
    }
    #endregion

    #region MC_STRUCT
    public struct MC_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    };

    public struct MC_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    };

    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
    };

    public struct MixCircle
    {
        public byte mode;
        public byte nullA;

        public MC_Breath breath;
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;
        public MC_Light apmStream;
        public MC_Normally normally;
        public MC_Breath blink;
        public MC_Breath apm_reptile;
    };
    #endregion

    #region MIX_CIRCLE_PAGE_CMD
    /// <summary>
    /// The first five do not match MC_MODE_CMD (0x11 is MC_APM_STREAM, while mode 1 is
    /// APM_GRADIENT), but MC_STAR to MC_APM_REPTILE minus OPEN give 6 to 9, which are their modes.
    /// </summary>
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

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE,
    };
    #endregion

    #region MC_APM_STREAM_PAGE_CMD
    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MC_APM_GRADIENT_PAGE_CMD
    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MC_BREATH_PAGE_CMD
    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MC_GRADIENT_PAGE_CMD
    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MC_STREAM_PAGE_CMD
    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MC_STAR_PAGE_CMD
    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MC_NORMALLY_PAGE_CMD
    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MC_BLINK_PAGE_CMD
    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion

    #region MC_APM_REPTILE_PAGE_CMD
    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion
    #endregion

    #region PROGRAM
    #region PROGRAM_HEAD_CMD
    /// <summary>
    /// Each value is a single bit, 0x02, 0x04 or 0x08, so it can be tested with a mask. The enum
    /// has no [Flags], so ToString on a combined value prints only the number.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 2,//快速连接
        HAND = 4,  //握手
        MASTER_PROC = 8,//主程序
    }
    #endregion
    #endregion
    #endregion
}
