/*
 * Command byte values 0x01 to 0x06, numbered with no gaps.
 */
namespace RenraDex.Keyboard.U98
{
    public enum PROG_CMD
    {
        PROG_SINGE_SET = 0x01,
        PROG_SINGE_RESET = 0x02,
        PROG_ALL_SET = 0x03,
        PROG_ALL_RESET = 0x04,
        PROG_ALL_DATA_START = 0x05,
        PROG_ALL_DATA_GET = 0x06,

    };
}
