/*
 * Page commands for the attach page, with the ripple and laser sub-pages at 17 and 18.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum MixAttachPageCmd : int
    {
        OPEN = 16,
        MA_RIPPLE     =  17,
        MA_LASER = 18,
        SUB_CLOSE     = 29, // 发送关闭所有子界面
        SUB_CLOSE_OVER = 30,    // 发送关闭所有子界面完成
        CLOSE = 31,    // 关闭
    }
}
