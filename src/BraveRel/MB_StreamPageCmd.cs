/*
 * Open and close codes for the MB stream page.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MB_StreamPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
}
