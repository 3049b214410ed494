/*
 * Full key table: an 8-byte header of CRC and step total, then a two-dimensional KeyStruct grid.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.YU65
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FullKeyProgStruct
    {
        public uint                        crcValue;
        public uint                        allStep;
        public KeyStruct[,]             key;
    }
}
