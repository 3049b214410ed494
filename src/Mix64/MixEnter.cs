/*
 * Holds a default uid, whole-board mode and colour fields, and a per-key ME_Key grid that is
 * filled on construction.
 */
using System;


namespace RenraDex.Keyboard.Mix64
{
    [Serializable]
    public class MixEnter
    {
        public uint uid;
        public uint allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR, entireG, entireB;
        public ME_Key[,] key;

        public MixEnter()
        {
            this.uid = 458754;
            // This grid is sized [14, 5], column-first, whereas ME_list.keyStr is [5, 14].
            this.key = new ME_Key[14, 5];
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    this.key[i, j] = new ME_Key();
                }
            }
        }
    }
}
