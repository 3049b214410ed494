using System;

namespace RenraDex.Keyboard.SK98
{
    public enum AboutPageCmd
    {
        OPEN                    = 0X10,
        COPY_ID                 = 0X11,
        CLOSE                   = 0X1F,
    }

    public enum BAT_CMD_INDEX {
        BAT_LEVEL                    = 2,
    }

    public enum CRC_INDEX {
        CRC_LAYER           = 2,
        CRC_VALUE           = 3,
    }

    /// <summary>
    /// Offset 5 (LIGHT_MODE) is not listed here, yet DevCfg still reserves light_mode, so the
    /// struct keeps the same byte positions as SK87.
    /// </summary>
    public enum DEV_INDEX
    {
        PACK_HEAD           = 0,            /* 包头 */
        MASTER              = 1,            /* 主指令 */
        DEV_MODE            = 2,            /* 当前模式 */
        KEY_MEM_NUM         = 3,            /* 按键记忆位置 */
        BRIGHT              = 4,            /* 灯效亮度 */
        MC_BRIGHT           = 6,            /* Media Circle - 亮度 */
        MC_IS_SYNC          = 7,            /* Media Circle - 是否关联跑马灯 */   
        MULTIPLEX_CONFIG    = 8,            /* 绑定多键 */
        KEY_DELAY           = 9,            /* 绑定多键组合后需延时指定时间后再触发键宏 */
        ME_ARGB_SPEED       = 10,           /* MixEnter ARGB NORMAL 速度调节 */
        ME_SPREAD_SPEED     = 12,           /* MixEnter SPREAD 速度调节 */
        MT_BREATH_SPEED     = 14,           /* MixTop BREATH 速度调节 */
        MT_GRADIENT_SPEED   = 15,           /* MixTop GRADIENT 速度调节 */
        MULTIPLEX_CONFIG2   = 16,           /* 键宏支持修饰键2 */
        G24_CHANNEL         = 17,           /* 2.4G 信道 */
        FN_MB_MODE          = 18,           /* Fn + ~ + m */
        FN_MC_MODE          = 19,           /* Fn + ~ + c */
    }

    public struct DevCfg {
        public byte devMode;
        public byte keyMemNum;

        public byte bright;
        public byte light_mode;

        public byte circleBright;
        public byte circleSync;

        public byte multiPlexConfig;
        public byte keyDelay;

        public UInt16 meArgbSpeed;
        public UInt16 meSpreadSpeed;
        public byte mtBreathSpeed;
        public byte mtGradientSpeed;
        public byte multiPlexConfig2;
        public byte g24_channel;
    }

    /// <summary>
    /// Two-byte speeds at 5 and 7 and six gain bytes at 11..16 put FC_LIGHT_SYNC_ACTIVE at 17.
    /// </summary>
    public enum FAST_CONN_CMD_INDEX {
        FC_DEV_MODE                 = 2,
        FC_MB_ACTIVE                = 3,
        FC_MB_MODE                  = 4,
        FC_EQ_STREAM_SPEED          = 5,
        FC_EQ_SPEC_SPEED            = 7,
        FC_EQ_SPEC_COUNT            = 9,
        FC_EQ_MAIN_GAIN             = 10,
        FC_EQ_SPEC_GAIN             = 11,
        FC_LIGHT_SYNC_ACTIVE        = 17,
        FC_ROM_VERSION              = 18,
    }

    /// <summary>
    /// Struct data begins after the 8-byte header, so packet offset equals struct offset + 8.
    /// </summary>
    public enum FKP_OFFSET {
        INIT_STRUCT_OFFSET      = 8,            /* 结构体开始偏移量 */
    }

    /// <summary>
    /// Bytes 6..11 of a Prog key row (KEY_PROG_INDEX.KEY_STEP..KEY_ROLL_DELAY).
    /// </summary>
    public struct ProgKeyStruct
    {
        public UInt16 step;
        public byte isRoll;
        public byte nullA;
        public UInt16 rollDelay;
    }

    /// <summary>
    /// Bytes 6..9 of a Media key row (KEY_PROG_INDEX.MEIDA_*).
    /// </summary>
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        public byte nullA;
    }

    /// <summary>
    /// The fixed fields of a custom MixEnter key (ME_Custom), closing ME_KeyStruct.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public UInt16 step;
        public UInt32 rollDelay;
    }

    /// <summary>
    /// ModKey.type: the key is remapped to a key or to a mouse action.
    /// </summary>
    public enum ModType
    {
        KEY = 0,
        MOUSE = 1,
    }

    /// <summary>
    /// ModKey.mode (KEY_PROG_INDEX.MODE): the key's own, remapped, or repeating every interval.
    /// </summary>
    public enum PROG_MODE
    {
        ORIGIN = 0,
        COMBINE = 1,
        HOT = 2,
    }

    /// <summary>
    /// ModKey.mouseButton, bit flags that also index KeyList.mouseStr.
    /// </summary>
    public enum MOUSE_KEY_TYPE
    {
        NONE = 0,
        LEFT = 1,
        RIGHT = 2,
        MIDDLE = 4,
    }

    /// <summary>
    /// ModKey.mouseWheel, read as sbyte: one step up or down.
    /// </summary>
    public enum MOUSE_WHEEL
    {
        UP = 0x01,
        DOWN = 0xFF,
    }

    /// <summary>
    /// ModKey.mouseX / mouseY, read as Int16: eight units towards the side named.
    /// </summary>
    public enum MOUSE_MOVE
    {
        UP = 0xFFF8,
        DOWN = 0x08,
        LEFT = 0xFFF8,
        RIGHT = 0x08,
    }
}
