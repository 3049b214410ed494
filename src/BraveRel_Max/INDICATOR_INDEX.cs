/*
 * Offsets of an indicator packet: index 2, active 3, mode 4, RGB 5–7.
 */
namespace RenraDex.Keyboard.BraveRel_Max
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
