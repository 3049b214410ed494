/*
 * MA page codes: sub-pages at 0x11 and 0x12, closes at 0x1D to 0x1F.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MixAttachPageCmd
    {
        OPEN = 0x10,
        MA_RIPPLE,
        MA_LASER,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,
    }
}
