/*
 * Offsets in an init packet: the mode, then 16-bit total and current pack counts.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum INIT_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        INIT_MODE = 2,
        INIT_ALL_PACK_CNT = 3,  // and 4
        INIT_CUR_PACK_CNT = 5,    // and 6
        INIT_LAST_PACK_SIZE = 7,  // and 8
        INIT_DATA = 8,
    }

}
