/*
 * Init command codes and init packet offsets; the header fills bytes 0–7 and INIT_DATA marks where
 * the payload begins.
 */
namespace RenraDex.Keyboard.BraveRel_Max
{
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 193,
        KEY_M2_CRC_INIT = 194,
        ME_CRC_INIT = 197,

        INIT_START = 0,
        DEV_INFO = 0xF0,

        DEV_INIT = 1,

        LAYER_KEY_INIT = 12,

        /// <summary>
        /// Later members count up implicitly to ME_INIT at 8 (MB_INIT 6, MT_INIT 7); ME_SEQ_INIT,
        /// MC_INIT and MA_INIT are set explicitly.
        /// </summary>
        KEY_M1_INIT = 2,
        KEY_M1_SEQ_INIT,
        KEY_M2_INIT,
        KEY_M2_SEQ_INIT,

        MB_INIT,
        MT_INIT,
        ME_INIT,
        ME_SEQ_INIT = 10,
        
        MC_INIT = 9,
        MA_INIT = 11,
        INDICATOR_INIT = 13,

        INIT_END = 0xFE,
        DRIVER_SLAVE_TEST = 238
    }

    public enum INIT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,

        INIT_MODE = 0x02,
        /// <summary>
        /// Each pack count is two bytes (3–4, 5–6), and the last pack size is a single byte at 7.
        /// </summary>
        INIT_ALL_PACK_CNT = 0x03,
        INIT_CUR_PACK_CNT = 0x05,
        INIT_LAST_PACK_SIZE = 0x07,
        INIT_DATA = 0x08,
    }
}
