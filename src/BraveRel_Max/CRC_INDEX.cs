/*
 * CRC packet offsets: the layer at byte 2, the value starting at byte 3.
 */
namespace RenraDex.Keyboard.BraveRel_Max
{
    public enum CRC_INDEX
    {
        CRC_LAYER = 0x02,
        CRC_VALUE = 0x03,
    }
}
