/*
 * Combo key commands: set triggers, set, remove, import in stages, and clear.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum CBK_CMD : int
    {
        CBK_TRIG1_SET = 1,
        CBK_TRIG2_SET = 2,
        CBK_SET = 3,
        CBK_REMOVE = 4,
        CBK_IMPORT = 5,
        CBK_IMPORT_START = 6,
        CBK_IMPORT_GET = 7,
        CBK_CLEAR = 8,

    }

}
