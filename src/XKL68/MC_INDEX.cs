/*
 * Byte offsets in an MC lighting packet. MASTER takes 1 implicitly, and offset 2 has no name.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MC_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        MODE = 3,
        SPEED1 = 4,   // high8， low8
        SPEED2 = 6,   // high8， low8
        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11,
    }
}
