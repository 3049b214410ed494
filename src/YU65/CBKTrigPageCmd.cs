/*
 * Commands for the combo trigger page: recording, delays, clear, next, choosing mod, prog or
 * media, selector return and close.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum CBKTrigPageCmd : int
    {
        OPEN = 16,
        SAVE = 17,            // 退出、保存
        RECORD = 18,     // 执行
        COMPLETE = 19,   // 完成
        APPLY_DELAY = 22,
        CANCEL_DELAY = 23,
        CLEAR = 24,   // 清除
        NEXT = 25,   // 取消
        MOD = 26,
        PROG = 27,
        MEDIA = 28,
        SELECTOR_RETURN = 29,//selector返回
        CLOSE = 31,    // 关闭
    }
}
