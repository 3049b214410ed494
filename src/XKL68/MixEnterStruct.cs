/*
 * Whole ME layout: a 12-byte header, matching ME_OFFSET.INIT_STRUCT_OFFSET, followed by the grid
 * of ME_KeyStruct keys.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MixEnterStruct
    {
        public uint                                     crc_value;
        public ushort                                 allStep;
        public byte                                     entireMode;
        public byte                                     entireCustomRGB;
        public byte                                     entireR;
        public byte                                     entireG;
        public byte                                     entireB;
        /// <summary>
        /// entireNullA is private padding that brings the header to 12 bytes.
        /// </summary>
        private byte                                    entireNullA;
        public ME_KeyStruct[,]                          key;
    }
}
