/*
 * Equals the 8-byte FullKeyProgStruct header that comes before its key grid.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum FKP_OFFSET : int
    {
        INIT_STRUCT_OFFSET = 8,
    }

}
