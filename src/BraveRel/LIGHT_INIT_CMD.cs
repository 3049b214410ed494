/*
 * Light init command codes, numbered 0 to 4 with no gaps.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0,
        MT_INIT_CMD = 1,
        ME_INIT_CMD = 2,
        MEC_SEQ_INIT_CMD = 3,
        EQ_INIT_CMD = 4,
    }
}
