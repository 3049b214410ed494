/*
 * MT normally page codes: open, save at 0x11, cancel at 0x12, close.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MT_NormallyPageCMD
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,
        CLOSE = 0x1F,
    }
}
