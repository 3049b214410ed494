/*
 * Four packed bytes a, r, g and b, sent in that order at MT_INDEX A to B, offsets 7 to 10.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [System.Serializable]
    public struct   MT_Light
    {
        public byte                          a;
        public byte                          r;
        public byte                          g;
        public byte                          b;
    }
}
