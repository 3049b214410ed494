/*
 * Plain serializable holders: MixTopIO keeps an id and an MT_Led grid left null at construction,
 * and EqGainData keeps signed gain values.
 */
using System;

namespace RenraDex.Keyboard.MC65
{
    [Serializable]
    public class MixTopIO
    {
        public UInt32 uid;

        //MT_Led ****************
        public MT_Led[,] led;

        public MixTopIO()
        {
        }
    }

    [Serializable]
    public class EqGainData
    {
        public UInt32 uid;
        public sbyte[] main_gain;
        public sbyte[,] gain;
    }
}
