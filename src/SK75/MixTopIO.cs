/*
 * Pairs a uid with a two-dimensional MT_Led grid that is not allocated here.
 */
using System;

namespace RenraDex.Keyboard.SK75
{
    [Serializable]
    public class MixTopIO
    {
        public uint uid;
        public MT_Led[,] led;
    }
}
