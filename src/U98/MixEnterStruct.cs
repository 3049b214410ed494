/*
 * A 12-byte packed header (4 + 2 + 5 + 1, the ME_OFFSET value) comes before the two-dimensional
 * key array. The private nullA fills offset 11.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct MixEnterStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        byte nullA;
        public ME_KeyStruct[,] key;
    };
}
