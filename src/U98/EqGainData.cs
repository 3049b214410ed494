/*
 * Holds a uid, a main_gain array and a 2-D gain table, all left unallocated.
 */
namespace RenraDex.Keyboard.U98
{
    [System.Serializable]
    public class EqGainData
    {
        public uint uid;
        public sbyte[] main_gain;
        public sbyte[,] gain;
    }
}
