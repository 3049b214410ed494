/*
 * Packet head codes, each a distinct single bit: 2, 4, 8 and 16.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum HEAD_CMD : int
    {
        FAST_CONN = 2,		// 标识快速连接值
        HAND = 4,			// 标识握手信息包
        MASTER_PROC = 8,    //驱动主进程会发此类型 信息包轮询，用于标识设备当前是否在线
        FAST_INFO = 0x10,
    }

}
