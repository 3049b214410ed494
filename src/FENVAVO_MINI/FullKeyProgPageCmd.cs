/*
 * Numbers one page's commands: 0x10 opens the page, 0x1F closes it, 0x1D and 0x1E are the
 * sub-close pair, and 0x11 to 0x15 pick the actions in between.
 */
namespace RenraDex.Keyboard.FENVAVO_MINI
{
    /* ================================================================ */
    public enum FullKeyProgPageCmd
    {
        OPEN = 0x10,
        MOD = 0x11,
        PROG = 0x12,
        RESET = 0x13,
        LOCK = 0x14,
        SELECTOR_RETURN = 0x15,
        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F
    }
}
