/*
 * Byte offsets in an MT packet. MASTER is 1 implicitly, and A to B carry one MT_Light.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MT_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        CMD_TYPE = 2,
        COL = 3,
        ROW = 4,
        ACTIVE = 5,
        MODE = 6,
        A = 7,
        R = 8,
        G = 9,
        B = 10,
    }
}
