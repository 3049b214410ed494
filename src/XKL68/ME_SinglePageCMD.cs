/*
 * Open, save, cancel and close codes for the ME single page.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum ME_SinglePageCMD : int
    {
        OPEN = 16,
        SAVE = 17,            // 退出、保存
        CANCEL = 18,      // 退出、不保存
        CLOSE = 31,    // 关闭
    }
}
