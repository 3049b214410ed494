/*
 * Serializable holder for a uid and a two-dimensional grid of MT_Led values.
 */
using System;

namespace RenraDex.Keyboard.XKL68//static 顶下混合机
{
    [Serializable]
    public class MixTopIO
    {
        public UInt32 uid;
        public MT_Led[,] led;
    }
}
