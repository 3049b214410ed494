/*
 * MixAttach enums: MA_INDEX positions, MA_MODE_CMD modes and page codes. FKP_OFFSET's 8 equals
 * INIT_INDEX.INIT_DATA.
 */
using System.IO.Ports;

namespace RenraDex.Keyboard.Pro84
{
    public enum FKP_OFFSET
    {
        INIT_STRUCT_OFFSET = 8,
    }

    public enum MA_INDEX
    {
        PACK_HEAD = 0,
        MASTER,
        MODE,
        SPEED1,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R,
        G,
        B,
    }

    public enum MA_MODE_CMD
    {
        RIPPLE = 0x01,
        LASER,
    }

    /// <summary>
    /// Each MA_ page code is its MA_MODE_CMD value plus 0x10: RIPPLE 1 → 0x11, LASER 2 → 0x12.
    /// </summary>
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE = 0x11,
        MA_LASER = 0x12,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }

    public enum MA_RipplePageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }

    public enum MA_LaserPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
}
