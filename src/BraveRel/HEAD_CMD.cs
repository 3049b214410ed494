/*
 * Packet head codes; each value is one distinct bit: 0x02, 0x04 or 0x08.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08
        
    }
}
