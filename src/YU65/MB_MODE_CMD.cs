/*
 * MB mode codes with the same values as the XKL68 enum: 0 is none, and 1 to 23 name effects.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum MB_MODE_CMD : int
    {
        NONE = 0,
        EQ = 1,
        NORMALLY = 2,
        BREATH = 3,
        GRADIENT = 4,
        STREAM = 5,
        STAR = 6,
        ROLL = 7,
        RIPPLE = 8,
        WIND = 9,
        WAVE = 10,
        LADDER = 11,
        RAIN = 12,
        ASSOCIATE = 13,
        CROSS = 14,
        BUMP = 15,
        WV = 16,
        ROTATION = 17,
        BLINK = 18,
        DONUT = 19,
        LOVE = 20,
        MOBA = 21,
        FPS = 22,
        HELIX = 23,
        /// <summary>
        /// DARK sits at 254, apart from the effect range.
        /// </summary>
        DARK = 254,
    }

}
