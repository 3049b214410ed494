/*
 * Offsets in a G24 packet. CHANNEL follows MASTER implicitly, at 2.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum G24_INDEX : int
    {
        PACK_HEAD = 0,
        MASTER,
        CHANNEL
    }

}
