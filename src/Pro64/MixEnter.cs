/*
 * Stores whole-board settings plus one ME_Key per cell of a 14 by 5 grid, all created up front so
 * no cell is null.
 */
using System;

namespace RenraDex.Keyboard.Pro64
{
    [Serializable()]
    public class MixEnter
    {
        public uint allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR, entireG, entireB;

        public ME_Key[,] key;

        public MixEnter()
        {
            key = new ME_Key[14, 5];
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    key[i, j] = new ME_Key();
                }
            }
        }
    }
}
