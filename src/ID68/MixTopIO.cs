/*
 * Holds an identifier and a two-dimensional grid of MT_Led entries.
 */
using System;

namespace RenraDex.Keyboard.ID68
{
    [Serializable]//表示序列化
    public class MixTopIO
    {
        public uint uid;
        public MT_Led[,] led;          //15个KEY位，对应led[15,3],KEY灯亮度数据bit0-bit1，对应亮度0-3,bit2-bit7，保留
    }
}
