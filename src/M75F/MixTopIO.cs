/*
 * Holds an identifier and a grid of MT_Led entries; led starts null.
 */
using System;

namespace RenraDex.Keyboard.M75F
{
    [Serializable()]
    public class MixTopIO
    {
        public UInt32 uid;
        public MT_Led[,] led;
    }
}
