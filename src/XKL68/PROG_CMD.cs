/*
 * Key programming commands: set or reset one key or all keys, then start and get bulk data.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum PROG_CMD : int
    {
        PROG_SINGE_SET  = 1,
        PROG_SINGE_RESET= 2,
        PROG_ALL_SET    = 3,
        PROG_ALL_RESET  = 4,
        PROG_ALL_DATA_START = 5,
        PROG_ALL_DATA_GET = 6,
    }
}
