/*
 * MA mode codes: ripple is 1, laser is 2.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum MA_MODE_CMD : int
    {
        RIPPLE = 1,
        LASER = 2,
    }

}
