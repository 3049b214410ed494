/*
 * Command codes, byte offsets and page codes for the LT67 code. Each one carries the same name and
 * values as its LT64 counterpart. Each namespace declares its own type, so editing a value here
 * leaves the LT64 enum unchanged, and the two types do not convert to each other without a cast.
 */
namespace RenraDex.Keyboard.LT67 {
    #region KEY
    #region INIT
    /// <summary>
    /// Not in numeric order. The *_CRC_INIT codes at 0xC1..0xC5 sit above the 0x01..0x0F codes, and
    /// INIT_START 0x00 and INIT_END 0xFE bound all values.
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
        LAYER_KEY_INIT = 0x0C,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT = 0x03,
        KEY_M2_INIT = 0x04,
        KEY_M2_SEQ_INIT = 0x05,
        CBK_M1_INIT = 0x0D,
        CBK_M1_SEQ_INIT = 0x0E,
        MB_INIT = 0x06,
        MT_INIT = 0x07,
        ME_INIT = 0x08,
        ME_SEQ_INIT = 0x0A,
        MC_INIT = 0x09,
        MA_INIT = 0x0B,
        INIT_END = 0xFE,
        DRIVER_SLAVE_TEST = 0xEE,
    };

    #endregion

    #region CRC
    /// <summary>
    /// CRC_LAYER is at 2 and CRC_VALUE starts at 3.
    /// </summary>
    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3,
    }
    #endregion

    #region PROG

    /// <summary>
    /// 8 is the CBKProgStruct header ahead of key: crc_value 4 + allStep 2 + nullA 1 + key_cnt 1.
    /// </summary>
    public enum CBKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8,
    }

    public enum CBK_CMD {
        CBK_TRIG1_SET=1,
        CBK_TRIG2_SET = 2,
        CBK_SET = 3,
        CBK_REMOVE = 4,
        CBK_IMPORT = 5,
        CBK_IMPORT_START = 6,
        CBK_IMPORT_GET = 7,
        CBK_CLEAR = 8,
    }

    /// <summary>
    /// TRIG and MODE share offset 8. The MOD_*, PROG_* and MEIDA_* groups reuse bytes 9..18, so one
    /// buffer carries only one group there: for example, PROG_STEP and MOD_TYPE are both 9.
    /// </summary>
    public enum CBK_CFG_INDEX {
        PACK_HEAD = 0,
        MASTER = 1,
        CMD = 2,
        ALL_STEP = 3,      //两字节
        CNT = 5,
        NUM = 6,
        ACTIVED = 7,
        TRIG = 8,

        MODE = 8,
        MOD_TYPE = 9,

        MOD_DES_ROW = 10,
        MOD_DES_COL = 11,
        MOD_DES_MOUSE_BUTTON = 10,
        MOD_DES_MOUSE_X = 11,   //两字节
        MOD_DES_MOUSE_Y = 13,   //两字节
        MOD_DES_MOUSE_WHEEL = 15,

        MOD_MODE = 16,
        MOD_HOT_INTERVAL = 17,  //两字节

        PROG_STEP = 9,
        PROG_IS_ROLL = 11,
        KEY_IS_COMBO_MODE = 12,
        PROG_ROLL_DELAY = 13,    //两字节

        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11,
    }

    /// <summary>
    /// Entries 0x18..0x1D sit between CANCEL_DELAY and CLOSE. 0x14 and 0x15 are not members.
    /// </summary>
    public enum CBKTrigPageCmd {
        OPEN=0x10,
        SAVE = 0x11,
        RECORD = 0x12,
        COMPLETE = 0x13,
        APPLY_DELAY = 0x16,
        CANCEL_DELAY = 0x17,
        CLEAR= 0x18,
        NEXT = 0x19,
        MOD = 0x1A,
        PROG = 0x1B,
        MEDIA = 0x1C,
        SELECTOR_RETURN = 0x1D,
        CLOSE = 0x1F,
    }
    #endregion

    #region Layer


    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_LAYER = 2,
        KEY_LAYER1_ACTIVE = 3,
        LAYER_KEY_ROW = 4,
        LAYER_KEY_COL = 5,
    }

    #endregion


    #region FullKeyProg

    /// <summary>
    /// 8 is crcValue plus allStep in FullKeyProgStruct, both UInt32, ahead of key.
    /// </summary>
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8,
    }

    public enum KEY_MODE : int {
        MOD = 0,
        PROG = 1,
        MEDIA = 2,
    }

    /// <summary>
    /// MOD, PROG and MEDIA are KEY_MODE plus 0x11, giving 0x11..0x13.
    /// </summary>
    public enum FullKeyProgPageCmd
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

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public enum ComboKeyProgPageCmd
    {
        OPEN = 0x10,
        ADD = 0x11,
        DEL = 0x12,

        SAVE = 0x14,
        CLEAR = 0x15,
        CHANGE = 0x16,

        SELECTOR_OPEN = 0x1B,
        SELECTOR_RETURN = 0x1C,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,

        IMPORT = 0x20,
        EXPORT = 0x21,
    }
    #endregion
    #endregion

    #region Light and Backlight
    #endregion

    #region SET PAGE
    //1000 help
    #region BAT
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2,
    }

    #endregion

    /// <summary>
    /// Each code has exactly one bit set, so no two codes share a bit.
    /// </summary>
    public enum HEAD_CMD
    {
        FAST_CONN = 0X02,
        HAND = 0X04,
        MASTER_PROC = 0X08,
        FAST_INFO = 0X10,
    }


    /// <summary>
    /// CHANNEL at 2 comes right after the two header offsets.
    /// </summary>
    public enum G24_INDEX
    {
        PACK_HEAD=0,
        MASTER=1,
        CHANNEL=2,
    }

    public enum ASSOCIATE_CMD_INDEX
    {
        PACK_HEAD=0,
        MASTER=1,
        IS_FORCE_SET=2,
        ASSOCIATE_MODE=3,
    }

    /// <summary>
    /// FC_EQ_SPEC_SPEED at 7 takes two bytes. FC_EQ_SPEC_GAIN at 11 leaves six bytes before
    /// FC_LIGHT_SYNC_ACTIVE at 17.
    /// </summary>
    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 2,
        FC_MB_ACTIVE = 3,
        FC_MB_MODE = 4,
        FC_EQ_STREAM_SPEED = 5,
        FC_EQ_SPEC_SPEED = 7,   //两字节
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN = 10,
        FC_EQ_SPEC_GAIN = 11,

        FC_LIGHT_SYNC_ACTIVE = 17,

        FC_ROM_VERSION = 18,

    }
    #endregion

}
