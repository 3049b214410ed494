/*
 * ME modes and packet offsets: mode at byte 2, speeds at 3–6, the custom flag at 7 and RGB at
 * 8–10.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum ME_MODE_CMD
    {
        BREATH = 1,
        STREAM
    }

    public enum ME_INDEX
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
