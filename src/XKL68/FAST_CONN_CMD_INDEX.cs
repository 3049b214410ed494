/*
 * Byte offsets in the fast-connect packet. Both EQ speeds take two bytes (5–6 and 7–8). The gap
 * from 11 to 17 leaves six bytes, as many as MB_Eq has spec_gain fields.
 */
namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 快速连接指令索引枚举类型
	/// </summary>
	public enum FAST_CONN_CMD_INDEX
	{
		FC_DEV_MODE = 2,            //! 设备灯光模式
		FC_MB_ACTIVE = 3,
		FC_MB_MODE = 4,
		FC_EQ_STREAM_SPEED = 5,
		FC_EQ_SPEC_SPEED = 7,
		FC_EQ_SPEC_COUNT = 9,
		FC_EQ_MAIN_GAIN = 10,       //! 主增益
		FC_EQ_SPEC_GAIN = 11,       //! 频谱增益
		FC_LIGHT_SYNC_ACTIVE = 17,
		FC_ROM_VERSION = 18,        //! 固件版本
	}
}
