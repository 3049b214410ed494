/*
 * Pairs a uid with a two-dimensional MT_Led grid, null until assigned.
 */
using System;

namespace RenraDex.Keyboard.MixSe64
{
    [Serializable]
    public class MixTopIO
    {
        public UInt32 uid;
        public MT_Led[,] led;

    }
}
