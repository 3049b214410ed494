/*
 * Mode values: RIPPLE is 1 and LASER is 2.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        LASER = 2,
    };
}
