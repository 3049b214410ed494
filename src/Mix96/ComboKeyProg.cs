/*
 * Holds a program of 32 combo-key slots; the constructor fills each slot with an empty ComboKey,
 * so no slot starts null.
 */
using System;

namespace RenraDex.Keyboard.Mix96
{
    [Serializable]
    public class ComboKeyProg
    {
        public uint uid;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;
        public ComboKey[] key;

        public ComboKeyProg()
        {
            this.key = new ComboKey[32];
            for (int i = 0; i < 32; i++)
            {
                this.key[i] = new ComboKey();
            }
        }
    }
}
