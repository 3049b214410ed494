/*
 * Byte offsets in an ME packet. The early ones are taken from MT_INDEX, so changing MT_INDEX moves
 * them as well.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum ME_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        ME_CMD = MT_INDEX.CMD_TYPE,
        ME_ALL_STEP = MT_INDEX.COL,        // and 4
        /// <summary>
        /// KEY_COL resolves to 5 and KEY_ROW to 6, so here the column comes before the row.
        /// </summary>
        KEY_COL = MT_INDEX.ACTIVE,
        KEY_ROW = MT_INDEX.MODE,
        IS_LOCK = MT_INDEX.A,      // 7
        MODE = MT_INDEX.R,
        IS_CUSTOM_RGB = MT_INDEX.G,
        LED_R = MT_INDEX.B,
        LED_G = 11,
        LED_B = 12,
        IS_ROLL = 13,
        /// <summary>
        /// ROLL_DELAY fills 14 to 17, which is why STEP starts at 18.
        /// </summary>
        ROLL_DELAY = 14,   // high16, low16
        STEP = 18,
    }
}
