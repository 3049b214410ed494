/*
 * Target kinds: key is 0, mouse is 1.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum KEY_TYPE : int
    {
        KEY = 0x00,
        MOUSE = 0x01,
    }
}
