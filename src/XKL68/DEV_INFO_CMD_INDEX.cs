namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	///  设备信息指令索引枚举类型
	/// </summary>
	public enum DEV_INFO_CMD_INDEX
	{
		/// <summary>
		/// The serial number uses bytes 2 to 7, and the version starts at 8.
		/// </summary>
		DI_SERIAL_NUM = 2,  //! 序列号
		DI_ROM_VER = 8,     //! 固件版本
	}
}
