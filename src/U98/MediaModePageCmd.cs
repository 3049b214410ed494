/*
 * Page command codes with the same four values as ModModePageCmd: open, save, cancel and close.
 */
namespace RenraDex.Keyboard.U98
{
    public enum MediaModePageCmd
    {
        OPEN = 16,                    //!< 打开自定义模式 - 系统按键
        SAVE = 17,                    //!< 保存
        CANCEL = 18,                  //!< 取消
        CLOSE = 31                    //!< 关闭页面
    };
}
