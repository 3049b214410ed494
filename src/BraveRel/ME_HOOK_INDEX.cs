/*
 * Hook packet offsets: HOOK_KB data spans bytes 2 to 16, fifteen bytes, before HOOK_MOUSE at 17.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum ME_HOOK_INDEX
    {
        PACK_HEAD = 0,
        MASTER_CMD = 1,

        HOOK_KB = 2,
        HOOK_MOUSE = 17
    }
}
