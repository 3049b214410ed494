/*
 * The same 8-byte packed header as CBKProgStruct, with is_enabled in the pad position and no key
 * array.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct CBKProgStruct111
    {
        public uint crc_value;
        public ushort allStep;
        public byte is_enabled;
        public byte key_cnt;
    };
}
