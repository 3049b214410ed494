/*
 * Declares constants and fixed-width records for the GAS68 keyboard: command codes for the
 * lighting and key-programming pages, byte positions for step-sequence packets, and structs for
 * program keys, indicator LEDs and layer keys. Nothing here runs. The numbers matter only where
 * other code compares against them or writes them, so changing one changes what is sent or
 * recognised. The page enums share one pattern: OPEN is 0x10, CLOSE is 0x1F, and the entries for
 * individual pages sit between them.
 */
namespace RenraDex.Keyboard.GAS68
{
    public enum MixCirclePageCmd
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
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }
    /// <summary>
    /// RESET, LOCK and SELECTOR_RETURN take 0x1A to 0x1C, directly under the SUB_CLOSE and
    /// SUB_CLOSE_OVER pair.
    /// </summary>
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE = 0x11,
        AREA = 0x12,
        LAZER = 0x13,
        RIPPLE = 0x14,
        PROG = 0x15,
        RESET = 0x1A,
        LOCK = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }
    /// <summary>
    /// The scalar fields ahead of key add up to 12 bytes: 4 for crc_value, 2 for allStep, then five
    /// mode and colour bytes and the private reserved byte.
    /// </summary>
    public struct MixEnterStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        byte reserved;
        public ME_KeyStruct[,] key;
    }
    public struct MixTop
    {
        public MT_Led[,] led;
    }
    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY = 0x11,
        BREATH = 0x12,
        GRADIENT = 0x13,
        RESET = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }
    public enum ModModePageCmd
    {
        /// <summary>
        /// These are written in decimal, but 16, 17, 18 and 31 are the same 0x10, 0x11, 0x12 and
        /// 0x1F codes that the other page enums use.
        /// </summary>
        OPEN = 16,
        SAVE = 17,
        CANCEL = 18,
        CLOSE = 31
    }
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
    }
    public enum NaviPageCMD
    {
        NULL = 0x00,
        OPEN = 0x10,
        KEY_PROG = 0x11,
        MIX_BUTTOM = 0x12,
        MIX_ATTACH = 0x13,
        MIX_TOP = 0x14,
        MIX_ENTER = 0x15,
        MIX_CIRCLE = 0x16,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        LANGUAGE = 0xFD,
        ABOUT = 0xFE,
        TEST = 0xFF
    }
    /// <summary>
    /// The field widths sum to 32 bytes: 8 bytes of step, flags and rollDelay, followed by six
    /// private uint fields.
    /// </summary>
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte nullA;
        public ushort rollDelay;
        public byte nullB;
        public byte nullC;
        uint reserved1;
        uint reserved2;
        uint reserved3;
        uint reserved4;
        uint reserved5;
        uint reserved6;
    }
    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLOSE = 0x1F
    }
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0x00,
        MASTER = 0x01,
        MODE = 0x02,
        /// <summary>
        /// The next index is two higher, so the total packet count at 0x03 and the current packet
        /// number at 0x05 are each two bytes wide.
        /// </summary>
        ALL_PACK_CNT = 0x03,
        CUR_PACK_NUM = 0x05,
        LAST_PACK_STEP = 0x07,
        KEY_COL = 0x08,
        KEY_ROW = 0x09,
        ALL_STEP = 0x0A,
        STEP_INTERVAL = 0x0C,
        STEP_TYPE = 0x10,
        STEP_COL = 0x11,
        STEP_ROW = 0x12,
        /// <summary>
        /// STEP_MOUSE shares 0x11 with STEP_COL, so both names address the same byte of a step
        /// record, and Enum.ToString may return either name for that value.
        /// </summary>
        STEP_MOUSE = 0x11,
        STEP_STATUS = 0x13
    }
    public enum conn_mode_t
    {
        USB_MODE = 0x0F,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01
    }
    /// <summary>
    /// Each entry is four bytes: nullA first, then r, g and b.
    /// </summary>
    public struct indicator_led_t
    {
        public byte nullA;
        public byte r;
        public byte g;
        public byte b;
    }
    public struct indicator_t
    {
        public indicator_led_t[] led;
    }
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }
    public enum power_mode_t
    {
        /// <summary>
        /// LOW_POWER_MODE and POWER_MODE_BIT are both 0x10, and POWER_INVALID (0xF0) also has that
        /// bit set, so testing value &amp; 0x10 alone gives the same answer for low power and for
        /// invalid.
        /// </summary>
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10
    }
}
