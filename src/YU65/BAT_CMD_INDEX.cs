/*
 * The battery level sits at offset 2 of a battery packet.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum BAT_CMD_INDEX : int
    {
        BAT_LEVEL = 2,
    }
}
