/*
 * Holds the MC lighting state: a mode byte, a pad byte, then 13 eight-byte MC_Light blocks, 106
 * bytes packed.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MixCircle
    {
        public byte                                     mode;
        public byte                                     nullA;
        /// <summary>
        /// The first six blocks do not follow MC_MODE_CMD order, so a mode value cannot index them
        /// directly. From normally (7) to horse (13) the order matches.
        /// </summary>
        public MC_Light                        breath;
        public MC_Light                        gradient;
        public MC_Light                        stream;
        public MC_Light                        star;
        public MC_Light                        apmGradient;
        public MC_Light                        apmStream;
        public MC_Light                        normally;
        public MC_Light                        blink;
        public MC_Light                        apm_reptile;
        public MC_Light                        timer;
        public MC_Light                        bump;
        public MC_Light                        lazer;
        public MC_Light                        horse;
    }
}
