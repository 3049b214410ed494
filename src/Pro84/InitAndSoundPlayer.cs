/*
 * INIT_INDEX numbers positions 0 to 8 and INIT_CMD lists init codes. ISoundPlayer adds a read-only
 * IsPlaying to INotifyPropertyChanged.
 */
namespace RenraDex.Keyboard.Pro84
{
    public enum INIT_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        INIT_MODE,
        INIT_ALL_PACK_CNT,
        INIT_CUR_PACK_CNT = 5,
        INIT_LAST_PACK_SIZE = 7,
        INIT_DATA,
    }

    /// <summary>
    /// This enum shares 0xC1, 0xC2, 0xC5, 0x0C and 0xFE with MASTER_CMD, but not the rest: MC_INIT
    /// is 0x09, while MASTER_CMD.MC is 0x0B.
    /// </summary>
    public enum INIT_CMD
    {
        KEY_M1_CRC_INIT = 0xC1,
        KEY_M2_CRC_INIT,
        ME_CRC_INIT = 0xC5,

        INIT_START = 0x00,
        DEV_INFO = 0xF0,
        DEV_INIT = 0x01,
        LAYER_KEY_INIT = 0x0C,
        KEY_M1_INIT = 0x02,
        KEY_M1_SEQ_INIT,
        KEY_M2_INIT,
        KEY_M2_SEQ_INIT,
        MB_INIT,
        MT_INIT,
        ME_INIT,
        ME_SEQ_INIT = 0x0A,
        MC_INIT = 0x09,
        MA_INIT = 0x0B,
        INIT_END = 0xFE,

        DRIVER_SLAVE_TEST = 0xEE,
    }

    public interface ISoundPlayer : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }
}
