namespace RenraDex.Keyboard.YU65
{
    /// <summary>
    /// The stream and spec speeds each take two bytes, and the six spec gains fill bytes 11 to 16.
    /// </summary>
    public enum FAST_CONN_CMD_INDEX : int
    {
        FC_DEV_MODE = 2,
        FC_MB_ACTIVE = 3,
        FC_MB_MODE = 4,
        FC_EQ_STREAM_SPEED = 5,     // and 6
        FC_EQ_SPEC_SPEED = 7,		// and 8
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN = 10,
        FC_EQ_SPEC_GAIN = 11,               // and 12 and 13 and 14 and 15 and 16
        FC_LIGHT_SYNC_ACTIVE = 17,          // 0:light_sync 1:inspire_rgb
        FC_ROM_VERSION = 18,

    }
}
