/*
 * Serializable holder of an identifier and signed gain arrays, none of which it allocates itself.
 */
using System;

namespace RenraDex.Keyboard.MOON65
{
    [Serializable]
    public class eq_spec_gain_t
    {
        public UInt32 uid;
        public sbyte[] mb_main_gain;
        public sbyte[,] mb_spec_gain;
        public sbyte[] mm_main_gain;
        public sbyte[,] mm_spec_gain;
    }
}
