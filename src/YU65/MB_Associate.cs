/*
 * Associate settings, four packed bytes: a mode byte followed by three private pad bytes.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.YU65
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MB_Associate
    {
        public byte mode;
        private byte associateNullA;
        private byte associateNullB;
        private byte associateNullC;
    }
}
