/*
 * Offsets in an associate packet: force-set flag at 2 and mode at 3.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum ASSOCIATE_CMD_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        IS_FORCE_SET = 2,
        ASSOCIATE_MODE = 3,
    }
}
