/*
 * Two serializable records, each with a uid: a two-dimensional MT_Led grid, and signed gains split
 * into a main array and a two-dimensional table.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT67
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
