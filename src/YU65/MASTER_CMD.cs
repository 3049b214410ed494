namespace RenraDex.Keyboard.YU65
{
    /// <summary>
    /// Top-level packet codes. The CRC codes use 0xC1 to 0xC5, and the driver, hook and fn open and
    /// close codes come in pairs. Each value must match the keyboard's code exactly. INIT_CMD
    /// aliases several of these, so renumbering one also changes the init sequence.
    /// </summary>
    public enum MASTER_CMD : int
    {
        KEY_M1_CRC = 0xC1,  // key main crc value
        KEY_M2_CRC = 0xC2,  // key ctrl crc value
        CBK_CRC = 0xC3,		// cbk(combo key) main crc value, LID输入组合键
        ME_CRC = 0xC5,
        DRIVER_INIT = 0x00,
        SLAVE_INIT = 0x01,
        DEV = 0x02,
        KEY_LAYER = 0x0C,
        KEY = 0x03,
        KEY_SEQ = 0x04,
        CBK = 0x0D,
        CBK_SEQ = 0x0E,
        MB = 0x05,
        MB_EQ = 0x06,
        MA = 0x07,
        MT = 0x08,
        ME = 0x09,
        ME_SEQ = 0x0A,
        MC = 0x0B,
        G24_SET = 0x0F,
        ASSOCIATE_CMD = 0xAB,
        BAT = 0xB1,			                //只有bat_level
        HOOK_OP = 0xE1,		//driver->master hook打开
        HOOK_ED = 0xE2,
        DRIVER_OP = 0xF1,		            //driver->master driver打开
        DRIVER_ED = 0xF2,
        FN_OP = 0xF3,		//driver->master fn打开
        FN_ED = 0xF4,
        PLAY_NEXT = 0xF5,
        PLAY_PREVIOUS = 0xF6,
        PLAY_PAUSE = 0xF7,
        SAVE_END = 0xFE,
        FACTORY_RESET = 0xCC,       // 恢复出厂设置
        IAP_MODE = 0xDD,            // 再次上电IAP模式
        LAG_TEST = 0xDE,            // 驱动与固件间性能测试
    }
}
