/*
 * Offsets in a CRC packet: layer at 2, CRC value from 3.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum CRC_INDEX : int
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3,	// and 4
    }
}
