/*
 * Serializable record of an id and a two-dimensional MT_Led grid, which the constructor leaves
 * null.
 */
namespace RenraDex.Keyboard.M64F
{
    [System.Serializable]
    public class MixTopIO
    {
        public uint uid;
        public MT_Led[,] led;
        public MixTopIO() {
        }
    }
}
