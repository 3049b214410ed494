/*
 * Head codes, each a single separate bit: 0x02, 0x04, 0x08.
 */
namespace RenraDex.Keyboard.BraveRel_Max
{
    public enum HEAD_CMD
    {
        FAST_CONN = 0x02,
        HAND = 0x04,
        MASTER_PROC = 0x08
        
    }
}
