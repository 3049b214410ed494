/*
 * Byte offsets in a sequence packet. ALL_PACK_CNT, CUR_PACK_NUM and ALL_STEP each take two bytes,
 * and STEP_INTERVAL takes four (12 to 15).
 */
namespace RenraDex.Keyboard.U98
{
	public enum SEQ_INDEX
	{
		PACK_HEAD = 0,                    //!<  包头
		MASTER = 1,                       //!<  指令

		SEQ_CMD = 2,
		ALL_PACK_CNT = 3,
		CUR_PACK_NUM = 5,
		LAST_PACK_STEP = 7,
		KEY_COL = 8,
		KEY_ROW = 9,
		ALL_STEP = 10,
		STEP_INTERVAL = 12,
		STEP_TYPE = 16,
		STEP_COL = 17,	//!< Col
		STEP_ROW = 18,	//!< Row
		/// <summary>
		/// This names the same byte as STEP_COL.
		/// </summary>
		STEP_MOUSE = 17,
		STEP_STATUS = 19,	//!< 状态
	};
}
