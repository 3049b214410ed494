/*
 * MT mode codes 1 to 3: normally, breath and gradient.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MT_MODE_CMD : int
    {
        NORMALLY = 1,
        BREATH   = 2,
        GRADIENT = 3,
    }
}
