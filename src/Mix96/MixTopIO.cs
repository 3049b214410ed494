/*
 * Pairs a 32-bit identifier with a two-dimensional MT_Led grid.
 */
using System;

namespace RenraDex.Keyboard.Mix96
{
    [Serializable]
    public class MixTopIO
    {
        public UInt32 uid;      // 唯一标识符
        public MT_Led[,] led;
    }
}
