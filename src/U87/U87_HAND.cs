/*
 * Defines the U87 keyboard's packet byte positions, initialisation step codes, page command codes
 * and the structs for device, lighting, G24 and combo key settings. Each *_INDEX enum numbers the
 * positions inside one packet kind. The key programming and combo key index enums give one number
 * several names, so what such a position means depends on the layout the packet uses. Several
 * structs line up with an index enum at a fixed offset, and the two *_OFFSET enums equal the
 * 8-byte size of the CRC and step headers.
 */
using System.Runtime.CompilerServices;
namespace RenraDex.Keyboard.U87
{ 
    #region INIT

    #region INIT_COMMON_CMD枚举
    /// <summary>
    /// LIGHT_INIT 0x10, G24_INIT 15, LAYER_KEY_INIT 12 and INDICATOR_INIT 17 take their MASTER_CMD
    /// values, and CBK_M1_INIT 13 and CBK_M1_SEQ_INIT 14 equal CBK and CBK_SEQ. MC_INIT is 9,
    /// although it is declared after ME_SEQ_INIT 10.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = MASTER_CMD.KEY_M1_CRC,
        KEY_M2_CRC_INIT = MASTER_CMD.KEY_M2_CRC,
        CBK_M1_CRC_INIT = MASTER_CMD.CBK_CRC,
        ME_CRC_INIT = MASTER_CMD.ME_CRC,

        INIT_START = 0,
        INFO_INIT = 0xf0,
        G24_INIT = MASTER_CMD.G24_SET,
        DEV_INIT = 1,
        LIGHT_INIT = MASTER_CMD.LIGHT_CFG,
        LAYER_KEY_INIT =MASTER_CMD.KEY_LAYER,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT,
        KEY_M2_INIT,
        KEY_M2_SEQ_INIT,
        CBK_M1_INIT = 13,
        CBK_M1_SEQ_INIT,

        MB_INIT = 0x06,
        MT_INIT,
        ME_INIT,
        ME_SEQ_INIT = 10,
        MC_INIT = 9,
        MA_INIT = 11,
        INDICATOR_INIT = 17,

        INIT_END = 0xfe,

        //设备测试
        DRIVER_SLAVE_TEST = 0xee,
    };
    #endregion

    #region INIT_INDEX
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

    #region DEV_CMD_INDEX
    /// <summary>
    /// Each position is the DevCfg field offset plus 2: devPlexConfig 0→2, keyDelay 7→9, the
    /// two-byte meArgbSpeed 8→10 and meSpreadSpeed 10→12, and mtBreathSpeed 12→14 up to
    /// multiPlexConfig3 15→17. FN_MB_MODE 18 and FN_MC_MODE 19 have no DevCfg field.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        DEV_MODE,
        KEY_MEM_NUM,
        BRIGHT,
        LIGHT_MODE,
        MC_BRIGHT,
        MC_IS_SYNC,
        MULTIPLEX_CONFIG,
        KEY_DELAY,
        ME_ARGB_SPEED,
        ME_SPREAD_SPEED=12,
        MT_BREATH_SPEED=14,
        MT_GRADIENT_SPEED,
        MULTIPLEX_CONFIG2,
        MULTIPLEX_CONFIG3,
        FN_MB_MODE,
        FN_MC_MODE,
    };
    #endregion

    #region DEV_INFO_CMD_INDEX
    /// <summary>
    /// DI_ROM_VER at 8 leaves positions 2 to 7 to DI_SERIAL_NUM.
    /// </summary>
    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM = 2,
        DI_ROM_VER = 8,
    }
    #endregion

    #region INDICATOR_INIT

    #region INDICATOR_INDEX
    /// <summary>
    /// A at 5 moves R, G and B to 6, 7 and 8.
    /// </summary>
    public enum INDICATOR_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        INDEX,
        ACTIVE,
        MODE,
        A,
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
    #region PROGRAM
    #region PROGRAM_HEAD_CMD
    public enum HEAD_CMD
    {
        FAST_CONN = 2,//快速连接
        HAND = 4,  //握手
        MASTER_PROC = 8,//主程序
        FAST_INFO = 0x10,
    }
    #endregion
    #region FAST_CONN_CMD_INDEX
    /// <summary>
    /// FC_EQ_SPEC_GAIN at 11 has no other name up to FC_LIGHT_SYNC_ACTIVE at 17, which leaves six
    /// positions; the stream and spec speeds each span two positions.
    /// </summary>
    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 2,
        FC_MB_ACTIVE,
        FC_MB_MODE,
        FC_EQ_STREAM_SPEED,
        FC_EQ_SPEC_SPEED = 7,
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN,
        FC_EQ_SPEC_GAIN,
        FC_LIGHT_SYNC_ACTIVE = 17,
        FC_ROM_VERSION,
    };
    #endregion
    #endregion

    #region ASSOCIATE
    #region ASSOCIATE_CMD_INDEX
    public enum ASSOCIATE_CMD_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        IS_FORCE_SET,
        ASSOCIATE_MODE,
    };
    #endregion
    #endregion

    #region ABOUT
    #region ABOUT_PAGE_CMD
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID,
        LAG_TEST,
        CLOSE = 0x1f,
    };
    #endregion
    #endregion

    #region LIGHT_CFG
    #region LIGHT_CFG_INDEX
    /// <summary>
    /// BAOHE_R to BAOHE_B at 2 to 4 are the LightCfg offsets 0 to 2 plus 2.
    /// </summary>
    public enum LIGHT_CFG_INDEX
    {
        PACK_HEAD=0,
        MASTER,
        BAOHE_R,
        BAOHE_G,
        BAOHE_B,
    };
    #endregion
    #endregion

    #region LAYER_RGB
    #endregion
    #region BAT_CMD
    #region BAT_CMD_INDEX
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL=2,
    };
    #endregion
    #endregion

    #region KEY_LAYER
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

    #region KEY_LAYER_PAGE_CMD
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1f,
    };
    #endregion
    #endregion

    #region G24_CMD
    #region G24_INDEX
    public enum G24_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        CHANNEL,
    };
    #endregion

    #region G24_CONFIG
    /// <summary>
    /// Three filler bytes put channel at byte 3 and the 4-byte addr at byte 4, 8 bytes in all under
    /// sequential layout.
    /// </summary>
    public struct G24_Config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public uint addr;
    }
    #endregion
    #endregion

    #region KEY_PROG
    #region KEY_PROG_INDEX
    /// <summary>
    /// KEY_MEM at 3 and KEY_ALL_STEP at 4 come before the key at 6 and 7. From 9 on, the mapping,
    /// macro and media layouts reuse the same numbers. DES_MOUSE_BUTTON and DES_MOUSE_X are set
    /// back to 10 and 11, the values of DES_ROW and DES_COL, so key and mouse targets share those
    /// positions.
    /// </summary>
    public enum KEY_PROG_INDEX
	{
		PACK_HEAD = 0,
		MASTER,
        KEY_CMD_TYPE,
        //bit3取出HEAD_CMD
        KEY_MEM,//KEY_MEM_MOD KEY_MEM_MOD
        KEY_ALL_STEP,
		KEY_ROW = 6,//--目标建--////KEY_MEM_HEAD KEY_MEM_MOD
		KEY_COL,
        KEY_MODE,
        KEY_TYPE,
		DES_ROW,
		DES_COL,
        DES_MOUSE_BUTTON = 10,
        DES_MOUSE_X,
        DES_MOUSE_Y=13,
        DES_MOUSE_WHEEL=15,
		MODE,         //true时,MOD按下不能按其他键
        KEY_HOT_INTERVAL,

        KEY_STEP = 9,
        KEY_IS_ROLL=11,
        KEY_IS_COMBO_MODE,//0：单组合键，1：多个普通键就可以
        KEY_ROLL_DELAY = 13,

        MEIDA_BYTE = 9,
        MEIDA_DATA,
        MEIDA_UP_CLEAR,
        MEIDA_NULL,
    };
    #endregion

    #region FKP_OFFSET
    /// <summary>
    /// 8 equals the two 4-byte header fields of FullKeyProgStruct, crcValue and allStep, which come
    /// ahead of key.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8,
    }
    #endregion

    #region KEY_STRUCT
    /// <summary>
    /// media comes before mod and prog here, unlike the SK98 KeyStruct, so a marshaled image of one
    /// does not line up with the other.
    /// </summary>
    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public MediaKeyStruct media;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    };

    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    };
    #endregion

    #region FULL_KEY_PROG_PAGE_CMD
    /// <summary>
    /// IMPORT and EXPORT count on from SELECTOR_RETURN 0x17 to 0x18 and 0x19.
    /// </summary>
    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,
        MOD,
        PROG,
        MEDIA,

        RESET = 0x15,
        LOCK,
        SELECTOR_RETURN,
        IMPORT,
        EXPORT,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE,
    };
    #endregion
    #endregion

    #region KEY_SEQ
    #region SEQ_INDEX
    #endregion
    #endregion

    #region KEY
    #region KEY_MODE
    public enum KEY_MODE
    {
        MOD=0,
        PROG,
        MEDIA,
    };
    #endregion
    #region KEY_TYPE
    public enum KEY_TYPE
    {
        KEY = 0,
        MOUSE,
    };
    #endregion
    #endregion

    #region MA
    #region MA_INDEX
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
    #endregion

    #region MB
    #region MB_INDEX
    #endregion

    #region MB_MODE_CMD
    #endregion
    #endregion

    #region MC
    #region MC_MODE_CMD
    #endregion

    #region MC_INDEX
    #endregion
    #endregion

    #region CBK

    #region CBK_CFG
    #region CBK_CFG_INDEX
    /// <summary>
    /// TRIG and MODE are both 8. From 9 on, the MOD_*, PROG_* and MEIDA_* names use the same
    /// numbers as the mapping, macro and media layouts of KEY_PROG_INDEX; for example,
    /// MOD_DES_MOUSE_Y and PROG_ROLL_DELAY are both 13.
    /// </summary>
    public enum CBK_CFG_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        CMD,
        ALL_STEP,
        CNT = 5,
        NUM,
        ACTIVED,
        TRIG,

        MODE = 8,
        MOD_TYPE,
        MOD_DES_ROW,
        MOD_DES_COL,
        MOD_DES_MOUSE_BUTTON = 10,
        MOD_DES_MOUSE_X,
        MOD_DES_MOUSE_Y = 13,
        MOD_DES_MOUSE_WHEEL = 15,
        MOD_MODE = 16,
        MOD_HOT_INTERVAL = 17,
        PROG_STEP = 9,
        PROG_IS_ROLL = 11,//当STEPNUM达到N时，开始往回
        KEY_IS_COMBO_MODE,//0：单组合键，1：多个普通键就可以
        PROG_ROLL_DELAY,
        MEIDA_BYTE = 9,
        MEIDA_DATA,
        MEIDA_UP_CLEAR,
    };
    #endregion

    #region CBK_CMD
    public enum CBK_CMD
    {
        CBK_TRIG1_SET = 1,
        CBK_TRIG2_SET,
        CBK_SET,
        CBK_REMOVE,
        CBK_IMPORT,
        CBK_IMPORT_START,
        CBK_IMPORT_GET,
        CBK_CLEAR,
    };
    #endregion

    #region CBKP_OFFSET
    public enum CBKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8,
    }
    #endregion

    #region COMBO_KEY_PROG_PAGE_CMD
    /// <summary>
    /// IMPORT and EXPORT are 0x20 and 0x21, above CLOSE 0x1f, so a check for the 0x10 to 0x1f range
    /// leaves them out.
    /// </summary>
    public enum ComboKeyProgPageCmd
    {
        OPEN = 0x10,
        ADD,
        DEL,

        SAVE = 0x14,
        CLEAR,
        CHANGE,

        SELECTOR_OPEN = 0x1b,
        SELECTOR_RETURN,

        SUB_CLOSE = 0x1d,
        SUB_CLOSE_OVER,
        CLOSE,

        IMPORT = 0x20,
        EXPORT,
    };
    #endregion

    #region CBK_TRIG_PAGE_CMD
    /// <summary>
    /// MOD, PROG and MEDIA take 0x1a to 0x1c, so subtracting 0x1a gives the KEY_MODE values 0 to 2.
    /// </summary>
    public enum CBKTrigPageCmd
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,

        APPLY_DELAY = 0x16,
        CANCEL_DELAY,
        CLEAR,
        NEXT,
        MOD,
        PROG,
        MEDIA,
        SELECTOR_RETURN,

        CLOSE = 0x1f,
    };
    #endregion
    #endregion

    #region CFG

    #region CBK_PROG
    #region CBK_KEY
    /// <summary>
    /// Six 32-bit trigger values, one for each of the named rows 0 to 5, sit between media and mod.
    /// </summary>
    public struct CBKStructR6
    {
        public byte is_actived;
        public byte mode;
        public MediaKeyStruct media;
        public uint trig_key_row0, trig_key_row1, trig_key_row2, trig_key_row3, trig_key_row4,
                    trig_key_row5;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    };
    #endregion

    #region CBK_PROG_HEAD
    /// <summary>
    /// The header is crc_value 4 bytes, allStep 2, nullA 1 and key_cnt 1, 8 in all, which equals
    /// CBKP_OFFSET.INIT_STRUCT_OFFSET; key is a reference and is null in a default value.
    /// </summary>
    public struct CBKProgStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;
        public CBKStructR6[] key;
    };

    /// <summary>
    /// Same 8-byte header as CBKProgStruct, with is_enabled in place of nullA and no key array.
    /// </summary>
    public struct CBKProgStruct111
    {
        public uint crc_value;
        public ushort allStep;
        public byte is_enabled;
        public byte key_cnt;
    };
    #endregion
    #endregion

    #region CRC
    #region CRC_INDEX
    /// <summary>
    /// CRC_LAYER sits at 2 and CRC_VALUE at 3 in a CRC packet.
    /// </summary>
    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3,
    };
    #endregion
    #endregion

    #region DEV_DATA
    public struct DevCfg
	{
        public byte devPlexConfig;
        public byte keyMemNum;
        public byte bright;
        public byte light_mode;
        public byte circleBright;
        public byte circleSync;
        public byte multiPlexConfig;
		public byte keyDelay;
        public ushort meArgbSpeed;
		public ushort meSpreadSpeed;
		public byte mtBreathSpeed;
		public byte mtGradientSpeed;
        public byte multiPlexConfig2;
        public byte multiPlexConfig3;
	};
    #endregion

    #region LIGHT_CFG
    public struct LightCfg
    {
        public byte baohe_r;
        public byte baohe_g;
        public byte baohe_b;
        public byte nullA;
    }
    #endregion

    #region MA_LIGHT
    public struct MA_Attach
    {
        public byte mode;
    };
    #endregion

    #region MA_LIGHT
    #region MA_ATTACH_PAGE_CMD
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

    #region MB_ASSOCIATE
    #endregion

    #region MB_ASSOCIATE
    #region MB_ASSOCIATE_PAGE_CMD
    #endregion
    #region MB_ASSOCIATE_ADD_PAGE_CMD
    #endregion

    #region MB_BLINK_PAGE_CMD
    public enum MB_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1f,
    };
    #endregion
    #endregion

    #region MIX_BUTTOM

    #region MB_CMD
    #endregion

    #region MIX_BUTTOM_PAGE_CMD

    #endregion

    #region MB_EQ_PAGE_CMD
    #endregion

    #region MB_BREATH_PAGE_CMD
    #endregion

    #region MB_GRADIENT_PAGE_CMD
    #endregion

    #region MB_STREAM_PAGE_CMD
    #endregion

    #region MB_STAR_PAGE_CMD
    #endregion

    #region MB_NORMALLY_PAGE_CMD

    #endregion

    #region MB_ROLL_PAGE_CMD
    #endregion

    #region MB_RIPPLE_PAGE_CMD
    #endregion
    #region MB_WIND_PAGE_CMD
    #endregion
    #endregion

    #region MIX_CIRCLE

    #region MC_CMD
    #endregion

    #region MIX_CIRCLE_PAGE_CMD

    #endregion

    #region MC_APM_STREAM_PAGE_CMD
    #endregion

    #region MC_APM_GRADIENT_PAGE_CMD
    #endregion

    #region MC_BREATH_PAGE_CMD
    #endregion

    #region MC_GRADIENT_PAGE_CMD
    #endregion

    #region MC_STREAM_PAGE_CMD
    #endregion

    #region MC_STAR_PAGE_CMD
    #endregion

    #region MC_NORMALLY_PAGE_CMD

    #endregion

    #region MC_BLINK_PAGE_CMD
    #endregion
    #region MC_APM_REPTILE_PAGE_CMD
    #endregion
    #endregion

    #region MIX_ENTER
    #region MIX_ENTER_PAGE_CMD
    #endregion
    #endregion

    #region MIX_TOP
    #region MT_CMD
    #endregion

    #region MIX_TOP_PAGE_CMD
    #endregion

    #region MT_NORMALLY_PAGE_CMD
    #endregion
    #endregion
    #endregion
    #endregion
    #endregion
}
