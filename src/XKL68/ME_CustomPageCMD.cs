/*
 * Commands for the ME custom page, including pausing and resuming the mouse hook and applying or
 * cancelling a delay.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum ME_CustomPageCMD : int
    {
        OPEN = 16,
        SAVE = 17,            // 退出、保存
        RECORD = 18,      // 执行
        COMPLETE = 19,    // 完结
        MOUSE_HOOK_PAUSE = 20,
        MOUSE_HOOK_RESUME = 21,
        APPLY_DELAY = 22,
        CANCEL_DELAY = 23,
        CLOSE = 31,    // 关闭
    }
}
