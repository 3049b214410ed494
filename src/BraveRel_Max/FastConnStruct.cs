/*
 * Fast-connection command codes and packet offsets. A field's width is its gap to the next offset,
 * so each EQ speed is two bytes.
 */
namespace RenraDex.Keyboard.BraveRel_Max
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
        /// Six gain bytes, 11 through 16, before the sync flag at 17.
        /// </summary>
        FC_EQ_SPEC_GAIN = 11,
        FC_LIGHT_SYNC_ACTIVE = 17,
        FC_ROM_VERSION = 18
    }
}
