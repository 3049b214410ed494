/*
 * CRC_INDEX names positions 2 and 3. FAST_CONN_CMD_INDEX names positions 2 to 18; FC_EQ_SPEC_GAIN
 * at 11 leaves six slots, 11 to 16, before FC_LIGHT_SYNC_ACTIVE at 17.
 */
using System.IO.Ports;
using System.Management;

namespace RenraDex.Keyboard.Pro84
{
    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE,
    }

    public enum FAST_CONN_CMD_INDEX
    {
        FC_DEV_MODE = 2,
        FC_MB_ACTIVE,
        FC_MB_MODE,
        FC_EQ_STREAM_SPEED,
        FC_EQ_SPEC_SPEED = 7,
        FC_EQ_SPEC_COUNT = 9,
        FC_EQ_MAIN_GAIN,
        FC_EQ_SPEC_GAIN,
        FC_LIGHT_SYNC_ACTIVE = 17,
        FC_ROM_VERSION,
    }
}
