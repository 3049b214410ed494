/*
 * Declares the SK75 keyboard's protocol vocabulary: byte-valued command enums for each settings
 * page, structs that hold per-effect lighting and per-key settings, the byte offsets of a
 * key-sequence packet, and the connection and power-mode codes. Nothing here sends, parses or
 * checks data. The types only fix names, values and field order, which other code must follow when
 * it fills or reads packets. Most page-command enums share one frame: OPEN at 0x10, CLOSE at 0x1F,
 * and page actions numbered from 0x11. MixButtom and MixCircle have action codes that reach 0x1D
 * and beyond, so their close codes sit at 0xED–0xEF and 0xFD–0xFF. Several type names also exist
 * under the SK87 namespace with different members, so the namespace in use decides the layout.
 */
using System;

namespace RenraDex.Keyboard.SK75
{
    public enum MediaModePageCmd
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,
        CANCEL                  = 0X12,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// Two bytes, index then data; SK87's MediaKeyStruct of the same name adds is_up_clear and a
    /// spare byte, so the two cannot stand in for each other.
    /// </summary>
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
    }

    public enum MixAttachPageCmd
    {
        OPEN                    = 0X10,
        MA_RIPPLE               = 0X11,
        MA_LASER                = 0X12,
        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
    }


    /// <summary>
    /// Holds one settings record per bottom-light effect after the mode byte; the field order does
    /// not follow MixButtomPageCmd (here eq, normally, breath; there EQ 0x11, BREATH 0x12, NORMALLY
    /// 0x15), so a field cannot be located from a command value.
    /// </summary>
    public struct MixButtom
    {
        public byte mode;
        public byte nullA;
        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient;
        public MB_Breath stream;
        public MB_Light star;    
        public MB_Breath roll;
        public MB_Breath ripple;
        public MB_Light wind;
        
        public MB_Breath wave;
        public MB_Breath ladder;
        public MB_Breath rain;
        public MB_Associate associate;
        public MB_Breath cross;
        public MB_Breath bump;
        public MB_Breath wv;
        public MB_Breath rotation;
        public MB_Breath blink;
        public MB_Breath donut;
        public MB_Breath love;
        public MB_Breath moba;
        public MB_Breath fps;
        public MB_Breath helix;
        
    }
    /// <summary>
    /// Action codes run from 0x11 to 0x27 and pass 0x1F, so the three close codes are placed at
    /// 0xED, 0xEE and 0xEF, above every action.
    /// </summary>
    public enum MixButtomPageCmd
    {
        OPEN                    = 0X10,
        MB_EQ                   = 0X11,
        MB_BREATH               = 0X12,
        MB_STREAM               = 0X13,
        MB_STAR                 = 0X14,
        MB_NORMALLY             = 0X15,
        MB_GRADIENT             = 0X16,
        MB_ROLL                 = 0X17,
        MB_RIPPLE               = 0X18,
        MB_WIND                 = 0X19,

        MB_WAVE                 = 0X1A,
        MB_LADDER               = 0X1B,
        MB_RAIN                 = 0X1C,
        MB_ASSOCIATE            = 0X1D,
        MB_CROSS                = 0X1E,
        MB_BUMP                 = 0X1F,
        MB_WV                   = 0X20,
        MB_ROTATION             = 0X21,
        MB_BLINK                = 0X22,
        MB_DONUT                = 0X23,  
        MB_LOVE                 = 0X24,  
        MB_MOBA                 = 0X25,  
        MB_FPS                  = 0X26,  
        MB_HELIX                = 0X27,  
        
        SUB_CLOSE               = 0XED,
        SUB_CLOSE_OVER          = 0XEE,
        CLOSE                   = 0XEF,
    }

    /// <summary>
    /// All thirteen effect fields share the MC_Light type, breath, normally and blink included.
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
    /// <summary>
    /// MC_HORSE takes 0x1D, the value most pages give SUB_CLOSE, so the close codes here sit at
    /// 0xFD–0xFF.
    /// </summary>
    public enum MixCirclePageCmd
    {
        OPEN                    = 0X10,
        MC_APM_STREAM           = 0X11,
        MC_STREAM               = 0X12,
        MC_APM_GRADIENT         = 0X13,
        MC_BREATH               = 0X14,
        MC_GRADIENT             = 0X15,
        MC_STAR                 = 0X16,
        MC_NORMALLY             = 0X17,
        MC_BLINK                = 0X18,
        MC_APM_REPTILE          = 0X19,
        
        MC_TIMER                = 0X1A,
        MC_BUMP                 = 0X1B,
        MC_LAZER                = 0X1C,
        MC_HORSE                = 0X1D,
        
        SUB_CLOSE               = 0XFD,
        SUB_CLOSE_OVER          = 0XFE,
        CLOSE                   = 0XFF,
    }

    public enum MixEnterPageCmd
    {
        OPEN                    = 0X10,
        SINGLE                  = 0X11,
        AREA                    = 0X12,
        LAZER                   = 0X13,
        RIPPLE                  = 0X14,
        PROG                    = 0X15,
        IMPORT                  = 0X18,
        EXPORT                  = 0X19,
        RESET                   = 0X1A,
        LOCK                    = 0X1B,
        SELECTOR_RETURN         = 0X1C,    
        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// The header is 12 bytes: 4 for crc_value, 2 for allStep, five single-byte mode and colour
    /// fields, and null0, all ahead of the key grid; 12 is also the value of SK87's
    /// ME_OFFSET.INIT_STRUCT_OFFSET.
    /// </summary>
    public struct MixEnterStruct
    {
        public UInt32 crc_value;
        public UInt16 allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        /// <summary>
        /// It has no access modifier, so it is private; it rounds the header out to 12 bytes.
        /// </summary>
        byte null0;

        /// <summary>
        /// This is a two-dimensional array reference: in a default MixEnterStruct it is null until
        /// allocated, and copying the struct copies only the reference, so both copies share one
        /// key grid.
        /// </summary>
        public ME_KeyStruct[,] key;
    }

    public struct MixTop
    {
        /// <summary>
        /// The array reference is null in a default MixTop, and copies of the struct share the same
        /// LED grid.
        /// </summary>
        public MT_Led[,] led;
    }

    public enum MixTopPageCmd
    {
        OPEN                    = 0X10,
        NORMALLY                = 0X11,
        BREATH                  = 0X12,
        GRADIENT                = 0X13,
        IMPORT                  = 0X18,
        EXPORT                  = 0X19,
        RESET                   = 0X1B,
        SELECTOR_RETURN         = 0X1C,    
        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
    }  

    /// <summary>
    /// multi_mode is followed by a spare byte and then one record per wheel effect, mixing
    /// MW_Breath and MW_Light types.
    /// </summary>
    public struct MixWheel
    {
        public byte multi_mode;
        public byte nullA;
        public MW_Breath breath;
        public MW_Light gradient;
        public MW_Light stream;
        public MW_Light star;
        public MW_Breath normally;
        public MW_Breath blink;
        public MW_Breath apm_reptile;
        public MW_Breath twins;
        public MW_Breath rotate;
    } 
    /// <summary>
    /// For the shared effect names, the MW codes have the same values as MixCirclePageCmd: STREAM
    /// is 0x12, and BREATH through APM_REPTILE run 0x14–0x19. 0x11 and 0x13 have no name here, and
    /// TWINS and ROTATE take 0x1A and 0x1B.
    /// </summary>
    public enum MixWheelPageCmd
    {
        OPEN                    = 0X10,
        MW_STREAM               = 0X12,
        MW_BREATH               = 0X14,
        MW_GRADIENT             = 0X15,
        MW_STAR                 = 0X16,
        MW_NORMALLY             = 0X17,
        MW_BLINK                = 0X18,
        MW_APM_REPTILE          = 0X19,
        MW_TWINS                = 0X1A,
        MW_ROTATE               = 0X1B,
        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
    }

    public enum ModModePageCmd
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,
        CANCEL                  = 0X12,
        CLOSE                   = 0X1F,
    }

    /// <summary>
    /// Twelve bytes with no padding under sequential layout: four single bytes, mouseX and mouseY
    /// at struct offsets 4 and 6, mouseWheel and mode at 8 and 9, and interval at 10.
    /// </summary>
    public struct ModeKeyStruct
    {
        public byte type;
        public byte keyRow;
        public byte keyCol;
        public byte mouseButton;
        public UInt16 mouseX;
        public UInt16 mouseY;
        public byte mouseWheel;
        public byte mode;
        public UInt16 interval;
    }
    /// <summary>
    /// NULL is 0, the value of default(NaviPageCMD); page targets run 0x11–0x18, and FACTORY_RESET
    /// 0xCC and IAP_MODE 0xDD equal the SK87 MASTER_CMD codes of those names.
    /// </summary>
    public enum NaviPageCMD
    {
        NULL                    = 0,
        OPEN                    = 0X10,
        KEY_PROG                = 0X11,
        MIX_BUTTOM              = 0X12,
        MIX_ATTACH              = 0X13,
        MIX_TOP                 = 0X14,
        MIX_ENTER               = 0X15,
        MIX_CIRCLE              = 0X16,
        COMBO_KEY_PROG          = 0X17,
        MIX_WHEEL               = 0X18,
        SUB_CLOSE               = 0X1D,
        SUB_CLOSE_OVER          = 0X1E,
        CLOSE                   = 0X1F,
        SETTING                 = 0XAA,
        FACTORY_RESET           = 0XCC,
        IAP_MODE                = 0XDD,
        LANGUAGE                = 0XFD,
        ABOUT                   = 0XFE,
        TEST                    = 0XFF,
    }

    public enum PROG_CMD {
        PROG_SINGE_SET          = 0X01,
        PROG_SINGE_RESET        = 0X02,
        PROG_ALL_SET            = 0X03,
        PROG_ALL_RESET          = 0X04,
        PROG_ALL_DATA_START     = 0X05,
        PROG_ALL_DATA_GET       = 0X06,
    };

    /// <summary>
    /// The first eight bytes are public: step (2 bytes), isRoll, isComboMode, rollDelay (2 bytes)
    /// and two spare bytes. Six 32-bit fields follow.
    /// </summary>
    public struct ProgKeyStruct
    {
        public UInt16 step;
        public byte isRoll;                
        public byte isComboMode;
        public UInt16 rollDelay;
        public byte nullB;
        public byte nullC;

        /// <summary>
        /// These six fields have no access modifier, so only code inside the struct can reach them.
        /// </summary>
        UInt32 step1234Down;
        UInt32 step5678Down;
        UInt32 step9101112Down;
        UInt32 step13141516Down;
        UInt32 step17181920Down;
        UInt32 step21222324Down;
    }

    public enum ProgModePageCmd
    {
        OPEN                    = 0X10,
        SAVE                    = 0X11,
        RECORD                  = 0X12,
        COMPLETE                = 0X13,
        APPLY_DELAY             = 0X16,
        CANCEL_DELAY            = 0X17,
        CLOSE                   = 0X1F,
    }  

    /// <summary>
    /// Field widths show in the gaps between offsets: ALL_PACK_CNT at 3–4 and CUR_PACK_NUM at 5–6
    /// are two bytes, LAST_PACK_STEP at 7 is one byte, and ALL_STEP takes 10–11. The first step
    /// then fills 12–19: a four-byte interval at 12, then type 16, column 17, row 18 and status 19.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD           = 0,                /* 包头 */
        MASTER              = 1,                /* 主指令 */
        SEQ_CMD             = 2,                /* 键宏序列指令 */
        ALL_PACK_CNT        = 3,                /* 数据包总数 */
        CUR_PACK_NUM        = 5,                /* 当前包号 */
        LAST_PACK_STEP      = 7,                /* 并发数为0时属性值为：最后一包长度；并发数>0属性值为：并发延迟ms数 */
        KEY_COL             = 8,                /* 被修改记忆按键-X坐标 */
        KEY_ROW             = 9,                /* 被修改记忆按键-Y坐标 */
        ALL_STEP            = 10,               /* 键宏序列步骤数 */
        STEP_INTERVAL       = 12,               /* 键宏序列延时 */
        STEP_TYPE           = 16,               /* 键宏序列-类型 */
        STEP_COL            = 17,               /* 键宏序列-按键X坐标 */
        STEP_ROW            = 18,               /* 键宏序列-按键Y坐标 */
        /// <summary>
        /// STEP_MOUSE and STEP_COL are both 17, so a step uses that byte as a mouse button or as a
        /// key column; turning 17 back into a name yields only one of the two.
        /// </summary>
        STEP_MOUSE          = 17,               /* 键宏序列-鼠标按键 */
        STEP_STATUS         = 19,               /* 键宏序列-状态 */
    }

    public enum SettingPageCmd
    {
        OPEN                    = 0X10,
        CLOSE                   = 0X1F,
        DC                      = 0X21,
        DC_PLUS                 = 0X22,
        PWM                     = 0X23,
    }

    /// <summary>
    /// USB is 0x0F and the two BLE modes are 0 and 1, so a zero or default value reads as
    /// BLE_MODE1.
    /// </summary>
    public enum conn_mode_t
    {
        USB_MODE            = 0x0F,
        BLE_MODE1           = 0x00,
        BLE_MODE2           = 0x01
    }

    /// <summary>
    /// Four bytes with the spare byte first, which puts r, g and b at offsets 1–3.
    /// </summary>
    public struct indicator_led_t
    {
        public byte nullA;
        /* 灯珠数据 */
        public byte r;
        public byte g;
        public byte b;
    }

    public struct indicator_t
    {
        /// <summary>
        /// This is an array reference, null in a default indicator_t and shared between copies of
        /// the struct.
        /// </summary>
        public indicator_led_t[] led;
    }

    /// <summary>
    /// Row precedes column; SK87's layer_key_t keeps the same first three bytes but has a spare
    /// byte where is_up_trig is.
    /// </summary>
    public struct layer_key_t
    {
        public byte is_actived;         /* 按键状态-是否激活 */
        public byte row;                /* 按键坐标-Y行 */
        public byte col;                /* 按键坐标-X列 */
        public byte is_up_trig;         /* 是否松键触发 */
    }

    /// <summary>
    /// LOW_POWER_MODE and POWER_MODE_BIT share 0x10 and HIGH_POWER_MODE is 0, so masking with 0x10
    /// gives 0x10 for low and 0 for high. POWER_INVALID, 0xF0, also has that bit set, so a mask
    /// test on its own reads it as low.
    /// </summary>
    public enum power_mode_t {
        POWER_INVALID       = 0XF0,
        HIGH_POWER_MODE     = 0X0,             /* 高功耗模式，可为PWN驱动的LED灯使用完整的刷新率和亮度 */
        LOW_POWER_MODE      = 0X10,            /* 低功耗模式，可为PWN驱动的LED灯使用最低刷新率和亮度 */
        POWER_MODE_BIT      = 0X10,            /* 低功耗模式与高功耗模式切换阈位值 */
    }
}
