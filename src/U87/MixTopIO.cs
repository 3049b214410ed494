/*
 * Pairs an id with a 2-D grid of MT_Led entries, not allocated here.
 */
namespace RenraDex.Keyboard.U87 {
    [System.Serializable]
    public class MixTopIO {
        public uint uid;
        public MT_Led[,] led;
    }
}
