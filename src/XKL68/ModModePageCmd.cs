/*
 * Open, save, cancel and close codes for the mod mode page.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum ModModePageCmd : int
    {
        OPEN = 16,
        SAVE = 17,
        CANCEL = 18,       // ModModePage也不关闭Page
        CLOSE = 31,
    }
}
