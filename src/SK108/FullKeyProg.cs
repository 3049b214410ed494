/*
 * Defines a serializable per-key record that combines mode and locked bytes with ModKey, ProgKey
 * and MediaKey parts, plus a 6-by-21 grid of these records with an allStep count.
 */
using System;

namespace RenraDex.Keyboard.SK108
{
    [Serializable]
    public class Key
    {
        public byte mode;
        public byte locked;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }

    [Serializable]
    public class FullKeyProg
    {
        public FullKeyProg()
        {
            // Every cell is filled, so callers can read key[i, j] fields without null checks.
            this.key = new Key[6, 21];
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    this.key[i, j] = new Key();
                }
            }
        }

        public uint allStep;

        public Key[,] key;
    }
}
