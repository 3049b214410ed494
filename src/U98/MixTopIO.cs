/*
 * Holds a uid and a 2-D MT_Led array, left unallocated.
 */
namespace RenraDex.Keyboard.U98
{
    [System.Serializable]
    public class MixTopIO
    {
        public uint uid;
        public MT_Led[,] led;
    }
}
