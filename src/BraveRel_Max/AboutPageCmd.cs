/*
 * Open and close codes for the about page.
 */
namespace RenraDex.Keyboard.BraveRel_Max
{
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
}
