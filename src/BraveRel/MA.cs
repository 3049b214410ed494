/*
 * MA modes and packet offsets. RIPPLE (1) and LASER (2) sit 0x10 below MA_RIPPLE and MA_LASER in
 * MixAttachPageCmd.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER,
    }

    public enum MA_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        SPEED1 = 3,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R = 8,
        G = 9,
        B = 10
    }
}
