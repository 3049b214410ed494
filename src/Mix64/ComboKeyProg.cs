/*
 * Groups a uid and step counters with a fixed table of 32 ComboKey entries. Each entry is
 * pre-built, so no slot is null.
 */
using System;


namespace RenraDex.Keyboard.Mix64
{
    [Serializable]
    public class ComboKeyProg
    {
        public uint uid;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;
        public ComboKey[] key;//32steps
        public ComboKeyProg() { key = new ComboKey[32]; for (int i = 0; i < 32; i++) { key[i] = new ComboKey(); } }

    }
}
