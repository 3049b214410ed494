/*
 * Names byte 2, just after the PACK_HEAD and MASTER bytes, as the battery level.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2
    }
}
