/*
 * Serializable equalizer gain record with an id, a one-dimensional main gain array and a
 * two-dimensional gain table; the constructor leaves both arrays null.
 */
namespace RenraDex.Keyboard.M64F
{
    [System.Serializable]
    public class EqGainData
    {
        public const string M1_Path = @"\EqGain.bin";
        public uint uid;
        public sbyte[] main_gain;
        public sbyte[,] gain;
        public EqGainData() { }
    }
}
