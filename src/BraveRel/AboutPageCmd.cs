/*
 * Command codes for the about page: open at 0x10 and close at 0x1F.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
}
