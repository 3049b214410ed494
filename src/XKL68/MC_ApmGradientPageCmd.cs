/*
 * Open and close codes for the MC APM gradient page: 16 and 31.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MC_ApmGradientPageCmd : int
    {
        OPEN = 16,
        CLOSE = 31,
    }
}
