/*
 * Init stage codes. Many reuse MASTER_CMD values (LAYER_KEY_INIT is 0x0C), but the literal ones do
 * not: DEV_INIT is 0x01 while MASTER_CMD.DEV is 0x02. All 23 values differ, so each received code
 * maps back to one member.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum INIT_CMD : int
    {
        KEY_M1_CRC_INIT = MASTER_CMD.KEY_M1_CRC,
        KEY_M2_CRC_INIT = MASTER_CMD.KEY_M2_CRC,
        CBK_M1_CRC_INIT = MASTER_CMD.CBK_CRC,
        ME_CRC_INIT = MASTER_CMD.ME_CRC,

        INIT_START = MASTER_CMD.DRIVER_INIT,
        INFO_INIT = 0xF0,
        G24_INIT = MASTER_CMD.G24_SET,
        DEV_INIT = 0x01,
        LAYER_KEY_INIT = MASTER_CMD.KEY_LAYER,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT = 0x03,
        KEY_M2_INIT = 0x04,
        KEY_M2_SEQ_INIT = 0x05,
        CBK_M1_INIT = MASTER_CMD.CBK,
        CBK_M1_SEQ_INIT = MASTER_CMD.CBK_SEQ,
        MB_INIT = 0x06,
        MT_INIT = 0x07,
        ME_INIT = 0x08,
        ME_SEQ_INIT = MASTER_CMD.ME_SEQ,
        MC_INIT = 0x09,
        MA_INIT = 0x0B,

        INIT_END = MASTER_CMD.SAVE_END,
        DRIVER_SLAVE_TEST = 0xEE,
    }

}
