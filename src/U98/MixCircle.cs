/*
 * Byte-packed block: mode, a pad byte, then thirteen 8-byte MC_Light blocks, 106 bytes in all. The
 * field order does not follow MC_MODE_CMD numbering: breath comes first although BREATH is 3. A
 * mode value therefore cannot index the blocks directly.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct MixCircle
    {
        public byte mode;
        public byte nullA;
        public MC_Light breath;
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;
        public MC_Light apmStream;
        public MC_Light normally;
        public MC_Light blink;
        public MC_Light apm_reptile;
        public MC_Light timer;
        public MC_Light bump;
        public MC_Light lazer;
        public MC_Light horse;
    };
}
