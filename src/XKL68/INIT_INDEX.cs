namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 初始化索引枚举类型
	/// </summary>
	public enum INIT_INDEX
	{
		PACK_HEAD = 0,                    //! 包头
		MASTER = 1,                       //! 指令

		INIT_MODE = 2,                    //! 初始化指令
		/// <summary>
		/// The pack count and pack number are 16-bit (bytes 3-4 and 5-6), and the payload starts at
		/// byte 8.
		/// </summary>
		INIT_ALL_PACK_CNT = 3,            //! 剩余需要发送的包数量(num16)

		INIT_CUR_PACK_CNT = 5,            //! 当前数据包编号(num16)

		INIT_LAST_PACK_SIZE = 7,          //! 最后一个数据包的长度

		INIT_DATA = 8,                    //! 数据流
	}
}
