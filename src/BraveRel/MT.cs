/*
 * MT modes and packet offsets.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MT_MODE_CMD
    {
        NORMALLY = 1,
        BREATH,
        GRADIENT,
    }

    public enum MT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        /// <summary>
        /// COL at byte 2 comes before ROW at byte 3.
        /// </summary>
        COL = 2,
        ROW = 3,
        REGION = 4,
        ACTIVE = 5,
        MODE = 6,
        R = 7,
        G = 8,
        B = 9,
        SPEED = 10
    }
}
