/*
 * Open, save, cancel and close codes for the media mode page.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MediaModePageCmd : int
    {
        OPEN = 16,
        SAVE = 17,
        CANCEL = 18,
        CLOSE = 31,
    }

}
