/*
 * Byte offsets in a CRC packet: the layer at byte 2, the value from byte 3.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum CRC_INDEX
    {
        CRC_LAYER = 0x02,
        CRC_VALUE = 0x03,
    }
}
