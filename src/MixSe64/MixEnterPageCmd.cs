/*
 * ME page codes: effects from 0x11 to 0x15, import, export and reset at 0x18–0x1A, then lock
 * through close at 0x1B–0x1F.
 */
namespace RenraDex.Keyboard.MixSe64
{
    public enum MixEnterPageCmd
    {
        OPEN = 0x10,
        SINGLE,
        AREA,
        LAZER,
        RIPPLE,
        PROG,

        IMPORT = 0x18,
        EXPORT,
        RESET,

        LOCK = 0x1B,
        SELECTOR_RETURN,
        SUB_CLOSE,
        SUB_CLOSE_OVER,
        CLOSE
    }
}
