/*
 * G24 ID page codes and offsets: the ID in bytes 2–5 and the channel at byte 6.
 */
namespace RenraDex.Keyboard.BraveRel_Max
{
    public enum G24IDPageCmd
    {
        OPEN = 0x10,
        SAVE,
        PASTE_ID,

        CLOSE = 0x1F,
    }

    public enum G24ID_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        G24_ID = 2,
        G24_CHANNEL = 6
    }
}
