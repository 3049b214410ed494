/*
 * Open and close codes for the MC APM stream page.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MC_ApmStreamPageCmd
    {
        OPEN = 0x10,

        CLOSE = 0x1F,
    }
}
