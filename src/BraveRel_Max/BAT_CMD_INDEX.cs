/*
 * Byte 2 holds the battery level, after the two header bytes.
 */
namespace RenraDex.Keyboard.BraveRel_Max
{
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2
    }
}
