/*
 * Offsets in an MB packet. The EQ fields reuse 8 to 11 and overlap the colour fields: EQ_MODE and
 * IS_CUSTOM_RGB are both 8.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum MB_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        MODE = 2,
        DIR = 3,
        SPEED1 = 4,   // high8， low8
        SPEED2 = 6,   // high8， low8
        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11,
        EQ_MODE = 8,
        EQ_BUTTOM_MODE = 9,
        EQ_MAIN_GAIN = 10,
        EQ_SPEC_GAIN = 11,
    }

}
