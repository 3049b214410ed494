/*
 * Numbers positions from zero; implicit members follow the previous one, so ALL_STEP is 0x0A and
 * STEP_COL equals STEP_MOUSE at 0x11.
 */
namespace RenraDex.Keyboard.SK68
{
    public enum SEQ_INDEX
    {
        PACK_HEAD,
        MASTER,
        MODE,
        ALL_PACK_CNT = 0x03,
        CUR_PACK_NUM = 0x05,
        LAST_PACK_STEP = 0x07,
        KEY_COL = 0x08,
        KEY_ROW,
        ALL_STEP,
        STEP_INTERVAL = 0x0C,
        STEP_TYPE = 0x10,
        STEP_COL,
        STEP_ROW,
        STEP_MOUSE = 0x11,
        STEP_STATUS = 0x13,
    }
}
