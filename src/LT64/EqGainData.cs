/*
 * Holds an identifier plus a one-dimensional and a two-dimensional table of signed gain values,
 * all three left unset by the constructor.
 */
namespace RenraDex.Keyboard.LT64
{
    [System.Serializable]

    public class EqGainData

    {

        public uint uid;

        public sbyte[] main_gain;

        public sbyte[,] gain;

        public EqGainData()

        {

        }
    }
}
