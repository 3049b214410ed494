/*
 * Holds an identifier and a two-dimensional grid of MT_Led entries, both left unset by the
 * constructor.
 */
namespace RenraDex.Keyboard.LT64
{
    [System.Serializable]

    public class MixTopIO

    {

        public uint uid;

        public MT_Led[,] led;

        public MixTopIO()

        {

        }

    }
}
