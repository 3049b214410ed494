/*
 * Codes for the associate add page: open, select file, cancel and close.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum MB_AssociateAddPageCmd : int
    {
        OPEN = 16,
        SELECT_FILE = 18,    // 选择文件
        CANCEL = 19,      // 退出、不保存
        CLOSE = 31,    // 关闭
    }
}
