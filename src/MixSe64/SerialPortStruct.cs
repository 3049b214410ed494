namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// Byte offsets into a macro-sequence packet; ALL_PACK_CNT and CUR_PACK_NUM span two bytes
    /// each.
    /// </summary>
    public enum SEQ_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        SEQ_CMD = 2,
        ALL_PACK_CNT = 3,
        CUR_PACK_NUM = 5,
        LAST_PACK_STEP = 7,

        KEY_COL = 8,
        KEY_ROW = 9,
        ALL_STEP = 10,
        STEP_INTERVAL = 12,
        /// <summary>
        /// STEP_MOUSE shares offset 17 with STEP_COL, so a step carries either a key position or
        /// mouse data there.
        /// </summary>
        STEP_TYPE = 16,
        STEP_COL = 17,
        STEP_ROW = 18,
        STEP_MOUSE = 17,
        STEP_STATUS = 19,
    }

    public enum PROG_CMD
    {
        PROG_SINGE_SET = 1,
        PROG_SINGE_RESET = 2,
        PROG_ALL_SET = 3,
        PROG_ALL_RESET = 4,
        PROG_ALL_DATA_START = 5,
        PROG_ALL_DATA_GET = 6,
    }

    public enum conn_mode_t
    {
        /// <summary>
        /// USB is 0xF while the two BLE modes are 0 and 1.
        /// </summary>
        USB_MODE = 0xF,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01
    } //上位机使用的连接方式

    /// <summary>
    /// LOW_POWER_MODE and POWER_MODE_BIT are both 0x10, so the mode is read by testing that bit.
    /// </summary>
    public enum power_mode_t
    {
        POWER_INVALID = 0xf0,

        HIGH_POWER_MODE = 0x00,
        LOW_POWER_MODE = 0x10,
        POWER_MODE_BIT = 0x10
    } //上位机使用的键盘功耗模式

    /// <summary>
    /// Layer switch key; is_up_trig selects triggering on key release.
    /// </summary>
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte is_up_trig;
    }
}
