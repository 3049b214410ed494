namespace RenraDex.Keyboard.XKL68
{
	//枚举类型应放入单独文件才更易于维护
	/// <summary>
	/// 联动设置指令枚举类型
	/// </summary>
	public enum ASSOCIATE_CMD_INDEX
	{
		/// <summary>
		/// Bytes 0 to 3 of the link packet.
		/// </summary>
		PACK_HEAD = 0,
		MASTER = 1,
		IS_FORCE_SET = 2,
		ASSOCIATE_MODE = 3
	}
}
