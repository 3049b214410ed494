/*
 * Serializable per-key settings (mode, a locked flag, and mod, prog and media sub-settings), plus
 * FullKeyProg, which holds a 6-row by 18-column grid of Key objects.
 */
using System;

namespace RenraDex.Keyboard.SK98
{
    [Serializable]
    public class Key
    {
        // key config
        public byte mode;               //  KEY_MODE
        public byte locked;             // boolean, not saved to ini file
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }

    [Serializable]
    public class FullKeyProg
    {
        public uint allStep;
        public Key[,] key;
        public FullKeyProg()
        {
            key = new Key[6, 18];
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 18; c++)
                {
                    // Every cell gets its own Key, but that Key's mod, prog and media fields stay
                    // null until they are assigned.
                    key[r, c] = new Key();
                }
            }
        }
    }
}
