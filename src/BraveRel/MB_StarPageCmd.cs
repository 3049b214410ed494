/*
 * Open and close codes for the MB star page.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MB_StarPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
}
