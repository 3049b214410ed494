/*
 * Page codes for the MB ripple page, opening at 0x10.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MB_RipplePageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
}
