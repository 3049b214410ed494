/*
 * Declares two plain data records, each an identifier plus arrays that stay null until a caller
 * assigns them.
 */
using System;
using System.Xml.Serialization;

namespace RenraDex.Keyboard.M96F
{
    [Serializable]
    public class MixTopIO
    {
        public uint uid;
        public MT_Led[,] led;
    }

    [Serializable]
    public class EqGainData
    {
        public uint uid;
        public sbyte[] main_gain;
        public sbyte[,] gain;
    }

}
