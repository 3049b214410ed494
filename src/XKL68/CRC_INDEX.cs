namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// CRC 校验码索引枚举类型
	/// </summary>
	public enum CRC_INDEX
	{
		/// <summary>
		/// The layer goes in byte 2 and the checksum starts at byte 3.
		/// </summary>
		CRC_LAYER = 2,
		CRC_VALUE = 3
	}
}
