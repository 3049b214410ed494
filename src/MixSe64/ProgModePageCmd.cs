/*
 * Prog page codes; nothing is named at 0x14 or 0x15.
 */
namespace RenraDex.Keyboard.MixSe64
{
    public enum ProgModePageCmd
    {
        OPEN = 0x10,
        SAVE,
        RECORD,
        COMPLETE,

        APPLY_DELAY = 0x16,
        CANCEL_DELAY,

        CLOSE = 0x1F,
    }
}
