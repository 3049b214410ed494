/*
 * Offsets in a key layer packet: layer, layer 1 active flag, row and column.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum KEY_LAYER_CONFIG_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        KEY_LAYER = 2,
        KEY_LAYER1_ACTIVE = 3,
        LAYER_KEY_ROW = 4,
        LAYER_KEY_COL = 5,
    }
}
