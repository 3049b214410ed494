/*
 * Holds a per-key grid of ME_Key settings together with whole-board mode and colour values. The
 * constructor fills every slot of the 14 by 5 grid.
 */
using System;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// Each key carries a lock flag, a mode, its own colour and an optional ME_Custom sequence,
    /// which stays null until assigned.
    /// </summary>
    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        private byte reserved1;
        private byte reserved2;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }

    [Serializable]
    public class MixEnter
    {
        public uint uid;
        public uint allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        public ME_Key[,] key;

        public MixEnter()
        {
            // Shift binds tighter than |, so uid is 7 in the upper 16 bits and 2 in the lower,
            // giving 0x00070002.
            uid = 7 << 16 | 2;
            // Each of the 70 slots gets its own ME_Key, so no entry is null after construction.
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
