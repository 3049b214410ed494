namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 键盘编程偏移量枚举类型
	/// </summary>
	public enum FKP_OFFSET
	{
		/// <summary>
		/// Matches FullKeyProgStruct's 8-byte header: a 4-byte crc and a 4-byte allStep.
		/// </summary>
		INIT_STRUCT_OFFSET = 8, //!< 初始化结构体偏移量
	}
}
