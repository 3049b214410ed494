/*
 * Open and close codes for the about page, plus two actions.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum AboutPageCmd : int
    {
        OPEN = 16,
        COPY_ID = 17,     // 拷贝ID
        LAG_TEST = 18,     // 响应测试
        CLOSE = 31,    // 关闭
    }

}
