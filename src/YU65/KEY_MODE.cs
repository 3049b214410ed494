/*
 * Key action kinds numbered from 0: mod, prog and media.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum KEY_MODE : int
    {
        MOD = 0,
        PROG = 1,
        MEDIA = 2,
    }

}
