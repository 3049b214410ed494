/*
 * Declares the fixed values the RenraDex.Keyboard.IFD68 namespace works with. Structs set field
 * order and byte widths, some enums give byte offsets within a packet, and the rest are numeric
 * command codes. Nothing here has behaviour, so changing any number or field order changes what
 * other code sends or reads.
 */
using System.Windows;

namespace RenraDex.Keyboard.IFD68
{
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
    }

    /// <summary>
    /// As in the other page enums, OPEN 0x10 and CLOSE 0x1F bracket the codes, SUB_CLOSE 0x1D and
    /// SUB_CLOSE_OVER 0x1E sit just below CLOSE, and the per-effect entries run upward from 0x11.
    /// </summary>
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
        CLOSE = 0x1F,
    }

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
        CLOSE = 0x1F,
    }

    /// <summary>
    /// The fields before key add up to 12 bytes: 4 for crc_value, 2 for allStep and six single
    /// bytes including the private nullA. key is an array reference, so its elements are not stored
    /// inline and it is null in a default instance.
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
        private byte nullA;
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
        SELECTED_RETURN_OVER = 0x1A,
        RESET = 0x1B,
        SELECTOR_RETURN = 0x1C,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public enum ModModePageCmd
    {
        OPEN = 0x10,
        SAVE = 0x11,
        CANCEL = 0x12,
        CLOSE = 0x1F,
    }

    /// <summary>
    /// The field widths add up to 12 bytes: four single bytes, mouseX and mouseY at 2 each, two
    /// more single bytes and the 2-byte interval.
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
        CLOSE = 0x1f,
        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xDD,
        LANGUAGE = 0xFD,
        ABOUT = 0xFE,
        TEST = 0xff,
    }

    /// <summary>
    /// The trailing fields pad the struct to 32 bytes: 8 bytes up to nullC, plus six 4-byte fields.
    /// The private ones have no setter here, so they start at zero.
    /// </summary>
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte nullA;
        public ushort rollDelay;
        public byte nullB;
        public byte nullC;
        private uint nullD;
        private uint null1;
        private uint null2;
        private uint null3;
        private uint null4;
        private uint null5;
    }

    public enum ProgModePageCmd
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
    /// The values are byte offsets, so the gaps show the field widths. ALL_PACK_CNT spans bytes
    /// 3–4, CUR_PACK_NUM 5–6, ALL_STEP 10–11 and STEP_INTERVAL 12–15.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        ALL_PACK_CNT = 3,
        CUR_PACK_NUM = 5,
        LAST_PACK_STEP = 7,
        KEY_COL = 8,
        KEY_ROW = 9,
        ALL_STEP = 10,
        STEP_INTERVAL = 12,
        STEP_TYPE = 16,
        STEP_COL = 17,
        STEP_ROW = 18,
        /// <summary>
        /// STEP_MOUSE and STEP_COL both name byte 17, so a step carries one or the other there. The
        /// enum alone does not say which.
        /// </summary>
        STEP_MOUSE = 17,
        STEP_STATUS = 19,
    }

    /// <summary>
    /// The BLE modes sit at 0x00 and 0x01, so default(conn_mode_t) is BLE_MODE1, not USB_MODE.
    /// </summary>
    public enum conn_mode_t
    {
        USB_MODE = 0x0f,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01,
    }

    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }

    /// <summary>
    /// HIGH_POWER_MODE and LOW_POWER_MODE differ only in bit 0x10, which POWER_MODE_BIT names.
    /// POWER_INVALID 0xF0 also has that bit set. LOW_POWER_MODE equals POWER_MODE_BIT, so ToString
    /// on 0x10 may return either name.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xF0,
        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10,
    }
}
