/*
 * Serializable holder of an identifier and an mt_led grid that it never allocates.
 */
using System;

namespace RenraDex.Keyboard.MOON65
{
    [Serializable]
    public class mix_top_io
    {
        public UInt32 uid;
        public mt_led[,] led;
    }
}
