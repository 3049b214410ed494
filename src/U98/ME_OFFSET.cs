/*
 * The value 12 equals the bytes before key in MixEnterStruct: 4 + 2 + 5 + 1.
 */
namespace RenraDex.Keyboard.U98
{
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 12,
    }
}
