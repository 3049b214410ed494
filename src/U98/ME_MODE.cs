/*
 * Two enums with equal values: each ME_MODE_CMD member is cast from the ME_MODE member of the same
 * name, so both run from 1 to 5. Changing a value in ME_MODE changes the matching command value
 * along with it.
 */
namespace RenraDex.Keyboard.U98
{
    public enum ME_MODE
    {
        SINGLE = 1,             //!< 单键触发模式
        AREA = 2,               //!< 区域触发模式
        LAZER = 3,              //!< 激光模式
        RIPPLE = 4,             //!< 水波纹模式
        CUSTOM = 5              //!< 自定义模式
    };

    public enum ME_MODE_CMD
    {
        SINGLE = (int)ME_MODE.SINGLE,             //!< 单键触发模式
        AREA = (int)ME_MODE.AREA,               //!< 区域触发模式
        LAZER = (int)ME_MODE.LAZER,              //!< 激光模式
        RIPPLE = (int)ME_MODE.RIPPLE,             //!< 水波纹模式
        CUSTOM = (int)ME_MODE.CUSTOM              //!< 自定义模式
    };
}
