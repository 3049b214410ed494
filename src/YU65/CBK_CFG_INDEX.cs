/*
 * Byte offsets in a CBK config packet. CMD is 2 implicitly, and ALL_STEP spans 3 and 4.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum CBK_CFG_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        CMD,
        ALL_STEP = 3,
        CNT = 5,
        NUM = 6,
        ACTIVED = 7,
        TRIG = 8,
        /// <summary>
        /// MODE shares 8 with TRIG. The MOD_, PROG_ and MEIDA_ groups all start at 9, so each group
        /// gives the same bytes its own meaning.
        /// </summary>
        MODE = 8,
        MOD_TYPE = 9,
        MOD_DES_ROW = 10,
        MOD_DES_COL = 11,
        MOD_DES_MOUSE_BUTTON = 10,
        MOD_DES_MOUSE_X = 11,    // 数据按16位排列
        MOD_DES_MOUSE_Y = 13,
        MOD_DES_MOUSE_WHEEL = 15,
        MOD_MODE = 16,
        MOD_HOT_INTERVAL = 17,             // 数据按16位排列
        PROG_STEP = 9, // 数据按8个byte排列
        PROG_IS_ROLL = 11,
        KEY_IS_COMBO_MODE = 12,
        PROG_ROLL_DELAY = 13,   // 数据按32位排列
        MEIDA_BYTE = 9,
        MEIDA_DATA = 10,
        MEIDA_UP_CLEAR = 11,
    }
}
