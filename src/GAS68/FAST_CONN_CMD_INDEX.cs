namespace RenraDex.Keyboard.GAS68
{
	/// <summary>
	/// Offsets inside a fast-connect packet; speeds at 5 and 7 each take two bytes.
	/// </summary>
	public enum FAST_CONN_CMD_INDEX
	{
		//组合包头
		FC_DEV_MODE = 2,//灯效模式
		FC_MB_ACTIVE = 3,//MB是否需要设置标志
		FC_MB_MODE = 4,//MB模式
		FC_EQ_STREAM_SPEED = 5,//流光速度
		FC_EQ_SPEC_SPEED = 7,//频谱速度
		FC_EQ_SPEC_COUNT = 9,//频谱条 
		FC_EQ_MAIN_GAIN = 10,//呼吸光圈
		FC_EQ_SPEC_GAIN = 11,//频谱光圈
		//设备信息
		FC_LIGHT_SYNC_ACTIVE = 17,//灯效是否需要同步
		FC_ROM_VERSION = 18,//ROM版本
	}
}
