/*
 * Equals the 8-byte CBKProgStruct header that comes before its key array.
 */
namespace RenraDex.Keyboard.YU65
{
    public enum CBKP_OFFSET : int
    {
        INIT_STRUCT_OFFSET = 8,
    }
}
