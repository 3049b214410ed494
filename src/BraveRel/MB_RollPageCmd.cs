/*
 * Page codes for the MB roll page, closing at 0x1F.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MB_RollPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
}
