/*
 * MB mode codes and packet offsets.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MB_MODE_CMD
    {
        EQ = 0x01,
        NORMALLY,
        BREATH,
        GRADIENT,
        STREAM,
        STAR,
        /// <summary>
        /// Values 7 and 9 have no name here.
        /// </summary>
        RIPPLE = 8,
        APM_GRADIENT = 10,
        APM_HIT,

        INDICATOR = 0xf0
    }

    public enum MB_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        SPEED1 = 3,
        SPEED2 = 5,

        /// <summary>
        /// Byte 7 is read as IS_CUSTOM_RGB, INDICATOR_NUM or EQ_MODE, and bytes 8–10 as RGB or EQ
        /// fields, depending on the mode. Enum.ToString on 7 may return any of the three names.
        /// </summary>
        IS_CUSTOM_RGB = 7,
        INDICATOR_NUM = 7,

        R = 8,
        G = 9,
        B = 10,

        EQ_MODE = 7,
        EQ_FRE_NUM = 8,
        EQ_MAIN_GAIN = 9,
        EQ_SPEC_GAIN = 10
    }
}
