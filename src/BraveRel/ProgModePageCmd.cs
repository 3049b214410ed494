/*
 * Prog page codes; 0x14 and 0x15 are skipped before APPLY_DELAY at 0x16.
 */
namespace RenraDex.Keyboard.BraveRel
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
