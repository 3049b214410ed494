namespace RenraDex.Keyboard.U98
{
	public enum MT_INDEX
	{
		/// <summary>
		/// COL comes before ROW in this packet.
		/// </summary>
		PACK_HEAD = 0,//!< 协议
		MASTER = 1, //!< 主指令
		CMD_TYPE = 2, //!< 区域指令
		COL = 3,
		ROW = 4,
		ACTIVE = 5,

		/** 以下描述区域 A  */
		MODE = 6,
		A = 7,
		R = 8,
		G = 9,
		B = 10,
	};
}
