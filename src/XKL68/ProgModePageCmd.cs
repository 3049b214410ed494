/*
 * Commands for the prog mode page: save, record, complete, apply or cancel a delay, and close.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum ProgModePageCmd : int
    {
        OPEN = 16,
        SAVE = 17,            // 退出、保存
        RECORD = 18,     // 执行
        COMPLETE = 19,   // 完成
        APPLY_DELAY = 22,
        CANCEL_DELAY = 23,
        CLOSE = 31,    // 关闭
    }

}
