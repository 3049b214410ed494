/*
 * Custom-mode record for one ME key, 24 bytes packed: two flags, a 16-bit step count, a 32-bit
 * roll delay, then 16 bytes of step content.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ME_CustomStruct
    {
        public byte                                     isMulti;
        public byte                                     isRoll;
        public ushort                                   step;
        public uint                                     rollDelay;
        /// <summary>
        /// The four private 32-bit words reserve 16 bytes that code outside the struct cannot reach
        /// by name.
        /// </summary>
        private uint                                    stepContent1;
        private uint                                    stepContent2;
        private uint                                    stepContent3;
        private uint                                    stepContent4;
    }
}
