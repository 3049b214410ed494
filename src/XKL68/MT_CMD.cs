/*
 * MT commands: per-key and grouped sets, all-key set and reset, and bulk data start and get.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MT_CMD : int
    {
        SINGLE = 1,
        ROW = 2,
        WASD = 3,
        ARROW = 4,
        ALL_SET = 5,
        ALL_RESET = 6,
        ALL_DATA_START = 7,
        ALL_DATA_GET = 8,
    }
}
