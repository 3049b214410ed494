/*
 * MixEnter holds board-wide mode and colour bytes plus a 4-by-5 grid of ME_Key cells. Each cell
 * has its own lock, mode and colour bytes and an ME_Custom step sequence.
 */
using System;

namespace RenraDex.Keyboard.Pro17
{
    /// <summary>
    /// One MixEnter cell, the class form of ME_KeyStruct.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }

    [Serializable]
    public class MixEnter
    {
        /// <summary>
        /// 组合键总步骤数
        /// </summary>
        public uint allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        public ME_Key[,] key;
        public MixEnter()
        {
            // Every cell gets a fresh ME_Key, but its custom field stays null until assigned.
            key = new ME_Key[4, 5];
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 5; c++)
                {
                    key[r, c] = new ME_Key();
                }
            }
        }
    }
}
