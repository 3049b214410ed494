/*
 * MixCircle holds a mode byte, a filler byte and one 8-byte MC_Light per mode. Its field order is
 * not MC_MODE_CMD's; for example, apmGradient comes after star. MC_Light carries a custom-colour
 * flag, RGB and two ushort speeds.
 */
using System.Windows;

namespace RenraDex.Keyboard.LT64 {
    public struct MixCircle {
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
    }

    public struct MC_Light {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;

        public ushort speed1;
        public ushort speed2;
    }
}
