/*
 * Mode values 1 to 3; MT_Led has blocks only for NORMALLY and BREATH.
 */
namespace RenraDex.Keyboard.U98
{
    public enum MT_MODE_CMD
    {
        NORMALLY = 1,    //!< 常亮模式
        BREATH = 2,      //!< 呼吸模式
        GRADIENT = 3     //!< 渐变模式
    };
}
