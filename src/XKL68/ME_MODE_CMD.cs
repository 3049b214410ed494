/*
 * ME key mode codes 1 to 5, with CUSTOM last.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum ME_MODE_CMD : int
    {
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5,
    }
}
