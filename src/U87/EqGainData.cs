/*
 * Holds an id with signed gain values: a main array and a 2-D table.
 */
namespace RenraDex.Keyboard.U87 {
    [System.Serializable]
    public class EqGainData {
        public uint uid;
        public sbyte[] main_gain;
        public sbyte[,] gain;
    }
}
