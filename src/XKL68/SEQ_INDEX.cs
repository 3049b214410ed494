/*
 * Byte offsets in a sequence packet. Each field's width follows from the gap to the next one, so
 * ALL_STEP takes 10 and 11.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum SEQ_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        SEQ_CMD = 2,
        ALL_PACK_CNT = 3,
        CUR_PACK_NUM = 5,
        LAST_PACK_STEP = 7,
        KEY_COL = 8,
        KEY_ROW = 9,
        ALL_STEP = 10,
        STEP_INTERVAL = 12,
        STEP_TYPE = 16,  // 数据按8个byte排列
        STEP_COL = 17,
        STEP_ROW = 18,
        /// <summary>
        /// STEP_MOUSE shares 17 with STEP_COL, so those step bytes are read either as a position or
        /// as mouse data.
        /// </summary>
        STEP_MOUSE = 17,        // 数据按8个byte排列
        STEP_STATUS = 19,
    }
}
