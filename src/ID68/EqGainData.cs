using System;

namespace RenraDex.Keyboard.ID68
{
    [Serializable]
    public class EqGainData
    {//15bin,1个一阶滤波器，2个二阶滤波器
        public uint uid;
        /// <summary>
        /// Only bits 0 to 1 are used, giving 0 = -3dB, 1 = 0dB and 2 = 3dB.
        /// </summary>
        public sbyte[] main_gain;           //主增益，15*2，bit0-1，0 -3dB, 1 0dB, 2 3dB, 增益最小12dB,，bit2-bit7，保留
        public sbyte[,] gain;           //15bin*3级滤波器*2个通道，bit0-1，0 -3dB, 1 0dB, 2 3dB, 增益最小12dB,，bit2-bit7，保留
    }
}
