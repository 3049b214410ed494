/*
 * Page codes for the MB gradient page: open 0x10, close 0x1F.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MB_GradientPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
}
