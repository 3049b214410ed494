/*
 * Offsets in an MA packet, each one below its MC_INDEX counterpart: R is 8 here and 9 there.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum MA_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        MODE = 2,
        SPEED1 = 3,   // high8， low8
        SPEED2 = 5,   // high8， low8
        IS_CUSTOM_RGB = 7,
        R = 8,
        G = 9,
        B = 10,
    }

}
