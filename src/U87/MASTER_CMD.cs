/*
 * Command codes for U87 packets. They extend the SK98 set with combo key CRC and data codes,
 * LIGHT_CFG, G24_SET, ASSOCIATE_CMD and LAG_TEST. INDICATOR moves to 17 and 13 now means CBK, so
 * read a raw code with the enum of its own keyboard.
 */
namespace RenraDex.Keyboard.U87
{
    #region MASTER_CMD
    public enum MASTER_CMD
    {
        KEY_M1_CRC = 0xc1,
        KEY_M2_CRC = 0xc2,
        CBK_CRC = 0xc3,
        ME_CRC = 0xc5,

        DRIVER_INIT = 0,
        SLAVE_INIT,

        DEV = 2,
        LIGHT_CFG = 0x10,
        KEY_LAYER=12,

        KEY = 3,
        KEY_SEQ = 4,
        CBK = 13,
        CBK_SEQ = 14,

        MB = 5,
        MB_EQ = 6,

        MA = 7,

        MT = 8,
        ME = 9,
        ME_SEQ = 10,
        MC = 11,
        G24_SET = 15,

        INDICATOR = 17,

        ASSOCIATE_CMD = 0xab,
        BAT = 0xb1,

        HOOK_OP = 0xe1,
        HOOK_ED = 0xe2,

        DRIVER_OP = 0xf1,
        DRIVER_ED = 0xf2,
        FN_OP = 0xf3,
        FN_ED = 0xf4,
        PLAY_NEXT = 0xf5,
        PLAY_PREVIOUS = 0xf6,
        PLAY_PAUSE = 0xf7,

        SAVE_END = 0xfe,

        FACTORY_RESET = 0xCC,
        IAP_MODE = 0xdd,
		LAG_TEST=0xde,
    };
    #endregion
}
