/*
 * Key-layer config offsets: layer at 2, layer-1 active at 3, then the row and column at 4 and 5.
 */
namespace RenraDex.Keyboard.BraveRel_Max
{
    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_LAYER = 2,
        KEY_LAYER1_ACTIVE = 3,
        LAYER_KEY_ROW = 4,
        LAYER_KEY_COL = 5
    }

}
