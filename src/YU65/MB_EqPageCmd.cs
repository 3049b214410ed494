/*
 * EQ page commands. The device and style codes 1 to 3 sit below OPEN, and TEST_ADD is 224.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum MB_EqPageCmd : int
    {
        OPEN = 16,
        SET_RECORD_DEVICE = 1,
        STYLE_DYANMIC = 2,  //动感
        STYLE_SLOW = 3,     //平缓
        EQ_EXT_RESET = 30,     //EQ界面全局设置项重置
        CLOSE = 31,    // 关闭
        TEST_ADD = 224,
    }

}
