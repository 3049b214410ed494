/*
 * Key-layer page codes and the byte offsets of a key-programming packet.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum KeyLayerPageCmd
    {
        OPEN = 0x10,
        SAVE,
        CANCEL,

        CLOSE = 0x1F,
    }

    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,

        KEY_CMD_TYPE = 2,
        /// <summary>
        /// Listed out of order: byte 18 follows the two bytes of KEY_HOT_INTERVAL at 16–17.
        /// </summary>
        KEY_ALL_STEP = 18,
        KEY_ROW = 3,
        KEY_COL = 4,
        KEY_MODE = 5,
        KEY_TYPE = 6,

        DES_ROW = 7,
        DES_COL = 8,

        DES_MOUSE_BUTTON = 9,
        DES_MOUSE_X = 10,
        DES_MOUSE_Y = 12,
        DES_MOUSE_WHEEL = 14,

        MODE = 15,
        KEY_HOT_INTERVAL = 16,

        /// <summary>
        /// A Prog key reuses bytes from 6 on. Because step takes bytes 6–7, KEY_IS_ROLL, PROG_NULL
        /// and KEY_ROLL_DELAY share values with DES_COL, DES_MOUSE_BUTTON and DES_MOUSE_X, and
        /// Enum.ToString on such a value may return either name.
        /// </summary>
        KEY_STEP = 6,
        KEY_IS_ROLL = 8,
        PROG_NULL = 9,
        KEY_ROLL_DELAY = 10,
    }
}
