/*
 * Command codes and byte offsets for fast-connection packets. The gap from one offset to the next
 * gives a field's width, so the two EQ speeds take two bytes each.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum FAST_CONN_CMD
    {
        CONFIG = 1,
        SAVE_START = 253,
        SAVE_END = 254
    }

    public enum FAST_CONN_CMD_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,

        //设备状态
        FC_DEV_MODE = 2,

        FC_MB_ACTIVE = 3,
        FC_MB_MODE = 4,
        FC_EQ_STREAM_SPEED = 5,
        FC_EQ_SPEC_SPEED = 7,
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN = 10,
        /// <summary>
        /// Spans bytes 11 to 16, six bytes, up to FC_LIGHT_SYNC_ACTIVE at 17.
        /// </summary>
        FC_EQ_SPEC_GAIN = 11,
        FC_LIGHT_SYNC_ACTIVE = 17,
        FC_ROM_VERSION = 18
    }
}
