/*
 * Indicator packet offsets: the index at byte 2, then active and mode, then RGB in bytes 5 to 7.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum INDICATOR_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        INDEX = 2,
        ACTIVE = 3,
        MODE = 4,
        R = 5,
        G = 6,
        B = 7
    }
}
