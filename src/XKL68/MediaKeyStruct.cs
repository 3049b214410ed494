/*
 * Two packed bytes, index then data, for one media key action.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
    }
}
