/*
 * Equals the 12-byte size of the MixEnterStruct fields that come before its key array.
 */
namespace RenraDex.Keyboard.XKL68
{
    public enum ME_OFFSET : int
    {
        INIT_STRUCT_OFFSET = 12,
    }

}
