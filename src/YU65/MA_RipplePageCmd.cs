/*
 * Open and close codes for the MA ripple page: 16 and 31.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum MA_RipplePageCmd : int
    {
        OPEN = 16,
        CLOSE = 31,
    }

}
