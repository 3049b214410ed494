/*
 * Serializable holder for a uid, a main_gain array and a two-dimensional gain table.
 */
using System;

namespace RenraDex.Keyboard.XKL68//static 47键EQ增益结构体
{
    [Serializable]
    public class EqGainData
    {
        public uint uid;
        public sbyte[] main_gain;
        public sbyte[,] gain;
    }
}
