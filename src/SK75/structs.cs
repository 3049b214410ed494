/*
 * Declares command codes, position numbering and value structs for a device command set; every
 * command code fits in one byte. MASTER_CMD, INIT_CMD and HEAD_CMD give codes. The *_INDEX enums
 * number positions within a command's data: multi-byte values skip positions, and alternative
 * layouts reuse the same numbers. Every page enum has OPEN = 0x10 and CLOSE = 0x1F. Several
 * structs declare fields in the same order as their index enum. Nothing here has methods, so every
 * use is a field access or an enum cast.
 */
using System;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Only one position is named: BAT_LEVEL at 2, after the two leading positions that the fuller
    /// index enums call PACK_HEAD and MASTER.
    /// </summary>
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL=2
    }

    public enum ASSOCIATE_CMD_INDEX
    {
        PACK_HEAD,
        MASTER,
        IS_FORCE_SET,//是否强制设置
        ASSOCIATE_MODE,
    }

    /// <summary>
    /// Four one-byte fields, of which only mode is public, so the three private bytes keep their
    /// default zero in any instance built outside this struct.
    /// </summary>
    public struct MB_Associate
    {
        public byte mode;
        private byte nullA;
        private byte nullB;
        private byte nullC;
    }



    /// <summary>
    /// DI_ROM_VER at 0x08 leaves six positions, 2 through 7, under DI_SERIAL_NUM.
    /// </summary>
    public enum DEV_INFO_CMD_INDEX
    {
        DI_SERIAL_NUM = 2,
        DI_ROM_VER = 0x08,
    }

    /// <summary>
    /// Positions skip by two after FC_EQ_STREAM_SPEED (5) and FC_EQ_SPEC_SPEED (7), the width of
    /// MB_Eq's 16-bit speeds. From FC_EQ_SPEC_GAIN at 0x0B to FC_LIGHT_SYNC_ACTIVE at 0x11 there
    /// are six positions, the same count as MB_Eq's spec_gain fields.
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
        FC_LIGHT_SYNC_ACTIVE = 0x11,
        FC_ROM_VERSION,
    }

    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// The gains are sbyte, so each ranges from -128 to 127, while the mode and count fields are
    /// unsigned bytes and both speeds are 16-bit.
    /// </summary>
    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;
        public UInt16 stream_speed;
        public UInt16 spec_speed;
        public byte spec_count;
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }

    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    /// <summary>
    /// Under sequential layout the six single bytes fill offsets 0 to 5, so the 16-bit speed1 lands
    /// on an aligned offset 6 and the struct is 8 bytes.
    /// </summary>
    public struct MB_Breath
    {
        public byte dir;
        public byte nullA;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public UInt16 speed1;
    }

    /// <summary>
    /// Unlike MB_Breath, this has no isCustomRGB or nullA byte but carries a second speed; it also
    /// totals 8 bytes.
    /// </summary>
    public struct MB_Light
    {
        public byte dir;
        public byte r;
        public byte g;
        public byte b;
        public UInt16 speed1;
        public UInt16 speed2;
    }

    /// <summary>
    /// Implicit members count up from NONE = 0, so ASSOCIATE is 13 and HELIX 23 (0x17); DARK is set
    /// apart at 0xFE. Inserting a member before HELIX renumbers every later implicit member.
    /// </summary>
    public enum MB_MODE_CMD
    {
        NONE = 0,
        EQ,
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
        ASSOCIATE,//MB_ASSOCIATE
        CROSS,
        BUMP,
        WV,
        ROTATION,
        BLINK,
        DONUT,
        LOVE,
        MOBA,
        FPS,
        HELIX,
        DARK = 0xfe,
    }

    /// <summary>
    /// Several actions fall outside 0x10 to 0x1F: SET_RECORD_DEVICE is 1, STYLE_DYANMIC and
    /// STYLE_SLOW follow implicitly as 2 and 3, and TEST_ADD is 0xE0.
    /// </summary>
    public enum MB_EqPageCmd
    {
        OPEN = 0x10,
        SET_RECORD_DEVICE = 0x01,
        STYLE_DYANMIC,
        STYLE_SLOW,
        EQ_EXT_RESET = 0x1E,
        CLOSE = 0x1F,
        TEST_ADD = 0xE0
    }

    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_WindPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_WavePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_LadderPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_RainPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// 0x11 is left unused; CANCEL follows SELECT_FILE implicitly as 0x13.
    /// </summary>
    public enum MB_AssociateAddPageCmd
    {
        OPEN = 0x10,
        SELECT_FILE = 0x12,
        CANCEL,
        CLOSE = 0x1F
    }

    /// <summary>
    /// ADD and APPLAY are implicit 0x11 and 0x12, 0x13 is skipped, CLEAR to MOVE_DOWN run 0x15 to
    /// 0x17, SELECTOR_RETURN is 0x1C and SUB_CLOSE_OVER 0x1E.
    /// </summary>
    public enum MB_AssociatePageCmd
    {
        OPEN = 0x10,
        ADD,
        APPLAY,
        DELETE = 0x14,
        CLEAR,
        MOVE_UP,
        MOVE_DOWN,
        SELECTOR_OPEN = 0x1B,
        SELECTOR_RETURN,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F
    }

    public enum MB_CrossPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_BumpPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_WvPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_RotationPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_DonutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_LovePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_MobaPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_FpsPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MB_HelixPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// Purely sequential, so DEV_MODE is 2, KEY_DELAY 10 and FN_MW_MODE 19; inserting a member
    /// shifts every later position.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD,
        MASTER,
        DEV_MODE,
        KEY_MEM_NUM,
        BRIGHT,
        MC_BRIGHT,
        MC_SYNC,
        MW_BRIGHT,
        MW_SYNC,
        MULTIPLEX_CONFIG,
        KEY_DELAY,
        ME_ARGB_SPEED,
        ME_SPREAD_SPEED,
        MT_BREATH_SPEED,
        MT_GRADIENT_SPEED,
        MULTIPLEX_CONFIG2,
        MULTIPLEX_CONFIG3,
        FN_MB_MODE,
        FN_MC_MODE,
        FN_MW_MODE,
    }

    /// <summary>
    /// The fields follow DEV_INDEX from DEV_MODE through MULTIPLEX_CONFIG3, so field k, counted
    /// from zero, pairs with position k + 2. For example, keyDelay is field 8 and pairs with
    /// KEY_DELAY = 10. The three FN_ positions have no field here.
    /// </summary>
    public struct DevCfg
    {
        public byte devPlexConfig;
        public byte keyMemNum;
        public byte bright;
        public byte circleBright;
        public byte circleSync;
        public byte wheelBright;
        public byte wheelSync;
        public byte multiPlexConfig;
        public byte keyDelay;
        public byte meArgbSpeed;
        public byte meSpreadSpeed;
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;
        public byte multiPlexConfig2;
        public byte multiPlexConfig3;
    }

    /// <summary>
    /// Each value is a distinct single bit; without a Flags attribute, ToString on an OR of two of
    /// them yields a plain number.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08,
        FAST_INFO = 0x10
    }
    /// <summary>
    /// Declared out of numeric order; the only implicit values are MT_INIT 7 and ME_INIT 8 after
    /// MB_INIT 6. The CRC codes C1, C2, C3 and C5 match MASTER_CMD, but other areas differ, for
    /// example MB_INIT is 6 while MASTER_CMD.MB is 5, so neither enum can stand in for the other.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xC1,
        KEY_M2_CRC_INIT = 0xC2,
        CBK_M1_CRC_INIT = 0xC3,
        ME_CRC_INIT = 0xC5,
        INIT_START = 0x00,
        INFO_INIT = 0xF0,
        G24_INIT = 0x0F,
        DEV_INIT = 0x01,
        LIGHT_INIT = 0x11,
        LAYER_KEY_INIT = 0x0C,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT = 0x03,
        KEY_M2_INIT = 0x04,
        KEY_M2_SEQ_INIT = 0x05,
        CBK_M1_INIT = 0x0D,
        CBK_M1_SEQ_INIT = 0x0E,
        MB_INIT = 0x06,
        MT_INIT,
        ME_INIT,
        ME_SEQ_INIT = 0x0A,
        MC_INIT = 0x09,
        MW_INIT = 0x0B,
        INDICATOR_INIT = 0x10,
        INIT_END = 0xFE,
        DRIVER_SLAVE_TEST = 0xEE
    }
    /// <summary>
    /// Under sequential layout the three leading bytes put channel at offset 3 and the 32-bit addr
    /// at offset 4, for 8 bytes in all.
    /// </summary>
    public struct G24_Config
    {
        public byte nullA;
        public byte nullB;
        public byte nullC;
        public byte channel;
        public UInt32 addr;
    }

    /// <summary>
    /// CHANNEL at 2 is the only named data position.
    /// </summary>
    public enum G24_INDEX
    {
        PACK_HEAD,
        MASTER,
        CHANNEL,
    }

    /// <summary>
    /// baohe_r, baohe_g and baohe_b pair with LIGHT_CFG_INDEX positions 2 to 4, and nullA brings
    /// the struct to four bytes.
    /// </summary>
    public struct LightCfg
    {
        public byte baohe_r;
        public byte baohe_g;
        public byte baohe_b;
        public byte nullA;
    }

    public enum INDICATOR_INDEX
    {
        PACK_HEAD,
        MASTER,
        INDEX,
        ACTIVE,
        MODE,
        R,
        G,
        B,
    }

    /// <summary>
    /// Same names and values, 1 to 5, as ME_MODE_CMD.
    /// </summary>
    public enum ME_MODE
    {
        SINGLE = 1,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM
    }

    /// <summary>
    /// Implicit members continue from the previous explicit one: MA 7, MT 8, ME 9, MC 0x0B after
    /// ME_SEQ, HOOK_ED 0xE2, and DRIVER_ED through PLAY_PAUSE run 0xF2 to 0xF7. No two members
    /// share a value.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xC1,
        KEY_M2_CRC = 0xC2,
        CBK_CRC = 0xC3,
        ME_CRC = 0xC5,
        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,
        DEV = 0x02,
        LIGHT_CFG = 0x12,
        KEY_LAYER = 0x0C,
        KEY = 0x03,
        KEY_SEQ = 0x04,
        CBK = 0x0D,
        CBK_SEQ = 0x0E,
        MB = 0x05,
        MB_EQ = 0x06,
        MA,
        MT,
        ME,
        ME_SEQ = 0x0A,
        MC,
        MW = 0x10,
        INDICATOR = 0x11,
        G24_SET = 0x0F,
        ASSOCIATE_CMD = 0xAB,
        BAT = 0xB1,
        HOOK_OP = 0xE1,
        HOOK_ED,
        DRIVER_OP = 0xF1,
        DRIVER_ED,
        FN_OP,
        FN_ED,
        PLAY_NEXT,
        PLAY_PREVIOUS,
        PLAY_PAUSE,
        SAVE_END = 0xFE,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD
    }

    public enum AboutPageCmd
    {
        OPEN = 0x10,
        COPY_ID,
        CLOSE = 0x1F
    }



    /// <summary>
    /// SELECTOR_RETURN is 0x17 here but 0x1C in MB_AssociatePageCmd and ComboKeyProgPageCmd, so
    /// same-named actions cannot be matched across page enums by value.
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
        IMPORT = 0x18,
        EXPORT,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F
    }

    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    /// <summary>
    /// From 9 up, three sets of names share numbers. KEY_TYPE, KEY_STEP and MEIDA_BYTE are all 9.
    /// DES_ROW, DES_MOUSE_BUTTON and MEIDA_DATA are 0x0A. DES_COL, DES_MOUSE_X, KEY_IS_ROLL and
    /// MEIDA_UP_CLEAR are 0x0B. Casting one of these numbers back to the enum yields an unspecified
    /// one of the matching names.
    /// </summary>
    public enum KEY_PROG_INDEX
    {
        PACK_HEAD,
        MASTER,
        KEY_CMD_TYPE = 0x02,
        KEY_MEM,
        KEY_ALL_STEP,
        KEY_ROW = 0x06,
        KEY_COL,
        KEY_MODE,
        KEY_TYPE,
        DES_ROW,
        DES_COL,
        DES_MOUSE_BUTTON = 0x0A,
        DES_MOUSE_X,
        /// <summary>
        /// DES_MOUSE_X at 0x0B and DES_MOUSE_Y at 0x0D each leave two positions, as KEY_ALL_STEP
        /// does before KEY_ROW at 6.
        /// </summary>
        DES_MOUSE_Y = 0x0D,
        DES_MOUSE_WHEEL = 0x0F,
        MODE,
        KEY_HOT_INTERVAL,
        KEY_STEP = 0x09,
        KEY_IS_ROLL = 0x0B,
        KEY_IS_COMBO_MODE,
        KEY_ROLL_DELAY,
        MEIDA_BYTE = 0x09,
        MEIDA_DATA,
        MEIDA_UP_CLEAR,
        MEIDA_NULL
    }

    /// <summary>
    /// key is null in a default instance and must be allocated before indexing. crcValue and
    /// allStep take 4 bytes each, 8 together, which is the value of FKP_OFFSET.INIT_STRUCT_OFFSET.
    /// </summary>
    public struct FullKeyProgStruct
    {
        public UInt32 crcValue;
        public UInt32 allStep;
        public KeyStruct[,] key;
    }

    /// <summary>
    /// Holds all three key variants side by side; KEY_MODE names the same three as MOD 0, PROG 1
    /// and MEDIA 2.
    /// </summary>
    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public MediaKeyStruct media;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    public enum KEY_TYPE
    {
        KEY,
        MOUSE
    }

    public enum KEY_MODE
    {
        MOD = 0,
        PROG = 1,
        MEDIA = 2
    }

    public enum CRC_INDEX
    {
        CRC_LAYER = 0x02,
        CRC_VALUE
    }

    /// <summary>
    /// SPEED1 at 3 and SPEED2 at 5 each span two positions, so IS_CUSTOM_RGB lands at 7 and R, G, B
    /// at 8 to 0x0A.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD,
        MASTER,
        MODE,
        SPEED1,
        SPEED2 = 0x05,
        IS_CUSTOM_RGB = 0x07,
        R,
        G,
        B
    }

    /// <summary>
    /// The EQ_ names reuse positions 8 to 0x0B: EQ_MODE equals IS_CUSTOM_RGB at 8 and EQ_SPEC_GAIN
    /// equals B at 0x0B.
    /// </summary>
    public enum MB_INDEX
    {
        PACK_HEAD,
        MASTER,
        MODE,
        DIR,
        SPEED1,
        SPEED2 = 0x06,
        IS_CUSTOM_RGB = 0x08,
        R,
        G,
        B,
        EQ_MODE = 0x08,
        EQ_BUTTOM_MODE,
        EQ_MAIN_GAIN,
        EQ_SPEC_GAIN
    }
    /// <summary>
    /// MODE is set to 3, leaving position 2 unnamed; MW_INDEX uses the identical numbering.
    /// </summary>
    public enum MC_INDEX
    {
        PACK_HEAD,
        MASTER,
        MODE = 0x03,
        SPEED1,
        SPEED2 = 0x06,
        IS_CUSTOM_RGB = 0x08,
        R,
        G,
        B
    }

    /// <summary>
    /// KEY_COL is set to 5 after ME_ALL_STEP 3, and STEP jumps to 0x12 after ROLL_DELAY 0x0E,
    /// leaving four positions. Here the column precedes the row, while KEY_PROG_INDEX puts the row
    /// first.
    /// </summary>
    public enum ME_INDEX
    {
        PACK_HEAD,
        MASTER,
        ME_CMD,
        ME_ALL_STEP,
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
        STEP = 0x12
    }

    /// <summary>
    /// Eight one-byte fields precede custom, whose fields total 24 bytes: two bytes, a 16-bit step,
    /// a 32-bit rollDelay and four private 32-bit values that callers cannot set.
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

    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
        private UInt32 nullA;
        private UInt32 nullB;
        private UInt32 nullC;
        private UInt32 nullD;
    }

    public enum ME_MODE_CMD
    {
        SINGLE = 1,
        AREA,
        LAZER,
        RIPPLE,
        CUSTOM
    }

    /// <summary>
    /// CLEAR is 0 though declared near the end. Row and ALL are aliases of ROW (2) and ALL_SET (5),
    /// so ToString on 2 or 5 may return either name.
    /// </summary>
    public enum MT_CMD
    {
        SINGLE = 1,
        ROW,
        WASD,
        ARROW,
        ALL_SET,
        ALL_RESET,
        ALL_DATA_START,
        ALL_DATA_GET,
        CLEAR = 0,
        Row = ROW,
        ALL = ALL_SET
    }

    /// <summary>
    /// Sequential from zero, ending A 7, R 8, G 9, B 10, the same order as MT_Led's actived and
    /// mode followed by MT_Light's a, r, g, b.
    /// </summary>
    public enum MT_INDEX
    {
        PACK_HEAD,
        MASTER,
        CMD_TYPE,
        COL,
        ROW,
        ACTIVE,
        MODE,
        A,
        R,
        G,
        B
    }

    /// <summary>
    /// Marked Serializable, like MT_Light, so serializers that require that attribute accept it.
    /// </summary>
    [Serializable]
    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }

    /// <summary>
    /// Four bytes with a first, unlike the three-byte MT_Light declared under SK68.
    /// </summary>
    [Serializable]
    public struct MT_Light
    {
        public byte a;
        public byte r;
        public byte g;
        public byte b;
    }

    public enum MT_MODE_CMD
    {
        NORMALLY = 1,
        BREATH,
        GRADIENT
    }

    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_TimerPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_LazerPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_BumpPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_HorsePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MC_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    /// <summary>
    /// Values run 1 to 13 without gaps; the same names carry other values in MW_MODE_CMD, for
    /// example BREATH is 3 here and 1 there.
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
        TIMER,
        BUMP,
        LAZER,
        HORSE
    }

    public struct MC_Light
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public UInt16 speed1;
        public UInt16 speed2;
    }

    public enum MW_INDEX
    {
        PACK_HEAD,
        MASTER,
        MODE = 0x03,
        SPEED1,
        SPEED2 = 0x06,
        IS_CUSTOM_RGB = 0x08,
        R,
        G,
        B
    }
    /// <summary>
    /// BREATH through TWINS run 1 to 8, then ROTATE jumps to 0x0F.
    /// </summary>
    public enum MW_MODE_CMD
    {
        BREATH=1,
        GRADIENT,
        STREAM,
        STAR,
        NORMALLY,
        BLINK,
        APM_REPTILE,
        TWINS,
        ROTATE=0x0f,
    }

    /// <summary>
    /// Speed here is one byte, unlike the 16-bit speeds of MB_Breath and MC_Light; nullA brings it
    /// to six bytes.
    /// </summary>
    public struct MW_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public byte speed1;
        public byte nullA;
    }

    public struct MW_Light
    {
        public byte speed1;
        public byte speed2;
    }

    public enum MW_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MW_BreathPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MW_GradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MW_StarPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MW_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MW_BlinkPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MW_ApmReptilePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MW_ApmStreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MW_ApmGradientPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MW_TwinsPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum MW_RotatePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum LIGHT_CFG_INDEX
    {
        PACK_HEAD,
        MASTER,
        BAOHE_R,
        BAOHE_G,
        BAOHE_B,
    }

    public enum ME_NormalPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    public enum ME_SinglePageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F
    }

    /// <summary>
    /// Implicit values run 0x11 to 0x17; APPLY_DELAY 0x16 and CANCEL_DELAY 0x17 match
    /// CBKTrigPageCmd.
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
        CLOSE = 0x1F
    }

    /// <summary>
    /// 0x14 and 0x15 are skipped, and CLEAR to PROG run implicitly 0x18 to 0x1B. The explicit MEDIA
    /// = 0x1C equals what it would be anyway. SELECTOR_RETURN becomes 0x1D, the value other page
    /// enums give SUB_CLOSE.
    /// </summary>
    public enum CBKTrigPageCmd
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLEAR,
        NEXT,
        MOD,
        PROG,
        MEDIA = 0x1C,
        SELECTOR_RETURN,
        CLOSE = 0x1F
    }

    /// <summary>
    /// IMPORT and EXPORT follow CLOSE as 0x20 and 0x21, outside the 0x10 to 0x1F range the other
    /// actions keep.
    /// </summary>
    public enum ComboKeyProgPageCmd
    {
        OPEN = 0x10,
        ADD,
        DEL,
        SAVE = 0x14,
        CLEAR,
        CHANGE,
        SELECTOR_OPEN = 0x1B,
        SELECTOR_RETURN,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,
        IMPORT,
        EXPORT
    }

    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD,
        MASTER,
        KEY_LAYER,
        KEY_LAYER1_ACTIVE,
        LAYER_KEY_ROW,
        LAYER_KEY_COL,
    }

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
    }

    /// <summary>
    /// TRIG and MODE are both 8. From 9 on, the MOD_, PROG_ and MEIDA_ names carry the same values
    /// as their KEY_PROG_INDEX counterparts, for example MOD_DES_MOUSE_Y and DES_MOUSE_Y are both
    /// 0x0D.
    /// </summary>
    public enum CBK_CFG_INDEX
    {
        PACK_HEAD,
        MASTER,
        CMD,
        ALL_STEP,
        CNT = 0x05,
        NUM,
        ACTIVED,
        TRIG,
        MODE = 0x08,
        MOD_TYPE,
        MOD_DES_ROW,
        MOD_DES_COL,
        MOD_DES_MOUSE_BUTTON = 0x0A,
        MOD_DES_MOUSE_X,
        MOD_DES_MOUSE_Y = 0x0D,
        MOD_DES_MOUSE_WHEEL = 0x0F,
        MOD_MODE,
        MOD_HOT_INTERVAL,
        PROG_STEP = 0x09,
        PROG_IS_ROLL = 0x0B,
        KEY_IS_COMBO_MODE,
        PROG_ROLL_DELAY,
        MEIDA_BYTE = 0x09,
        MEIDA_DATA = 0x0A,
        MEIDA_UP_CLEAR = 0x0B,
    }

    /// <summary>
    /// Carries six 32-bit trig_key_row fields, numbered 0 to 5, between media and mod.
    /// </summary>
    public struct CBKStructR6
    {
        public byte is_actived;
        public byte mode;
        public MediaKeyStruct media;
        public UInt32 trig_key_row0;
        public UInt32 trig_key_row1;
        public UInt32 trig_key_row2;
        public UInt32 trig_key_row3;
        public UInt32 trig_key_row4;
        public UInt32 trig_key_row5;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    /// <summary>
    /// 0x08 equals the combined size of CBKProgStruct's crc_value (4), allStep (2), nullA (1) and
    /// key_cnt (1).
    /// </summary>
    public enum CBKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x08,
    }

    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x0C,
    }

    /// <summary>
    /// key is null in a default instance and must be allocated before use; key_cnt is a byte, so it
    /// cannot count past 255.
    /// </summary>
    public struct CBKProgStruct
    {
        public UInt32 crc_value;
        public UInt16 allStep;
        public byte nullA;
        public byte key_cnt;
        public CBKStructR6[] key;
    }

    /// <summary>
    /// Same 8-byte header as CBKProgStruct, with is_enabled in place of nullA and no key array.
    /// </summary>
    public struct CBKProgStruct111
    {
        public UInt32 crc_value;
        public UInt16 allStep;
        public byte is_enabled;
        public byte key_cnt;
    }

    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x08,
    }

    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0,
        MT_INIT_CMD,
        ME_INIT_CMD,
        MEC_SEQ_INIT_CMD,
        EQ_INIT_CMD
    }

    /// <summary>
    /// INIT_ALL_PACK_CNT at 3 and INIT_CUR_PACK_CNT at 5 each span two positions, and
    /// INIT_LAST_PACK_SIZE at 7 precedes INIT_DATA at 8. Up to 7 this is the same spacing SEQ_INDEX
    /// uses.
    /// </summary>
    public enum INIT_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER,
        INIT_MODE,
        INIT_ALL_PACK_CNT = 0x03,
        INIT_CUR_PACK_CNT = 0x05,
        INIT_LAST_PACK_SIZE = 0x07,
        INIT_DATA,
    }
}
