/*
 * Serializable per-key lighting model holding the whole-board mode, custom flag and colour,
 * followed by a 15 by 5 me_key grid indexed [column, row]. The constructor sets a fixed uid and
 * allocates every key, so no slot is null. Every key field starts at zero.
 */
using RenraDex.Keyboard.MOON65;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace RenraDex.Keyboard.MOON65
{
    [Serializable]
    public class mix_enter
    {
        public uint uid;
        public UInt16 nullA;
        public byte entire_mode;
        public byte entire_custom_rgb;
        public byte entire_r;
        public byte entire_g;
        public byte entire_b;
        public UInt16 nullB;

        public me_key[,] key;

        public mix_enter()
        {
            uid = 0x070002;
            key = new me_key[15, 5];
            for (int i = 0; i < 15; i++)
                for (int j = 0; j < 5; j++)
                    key[i, j] = new me_key();
        }
    }

    [Serializable]
    public class me_key
    {
        public byte locked;
        public byte mode;
        private byte mb_index;
        private byte group_index;
        public byte is_custom_rgb;
        public byte r;
        public byte g;
        public byte b;
    }
}
