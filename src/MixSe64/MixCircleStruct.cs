/*
 * MC page codes and the MC settings block, one field per effect after the mode byte.
 */
namespace RenraDex.Keyboard.MixSe64
{
    public enum MixCirclePageCmd
    {
        OPEN = 0x10,
        MC_APM_STREAM,
        MC_STREAM,
        MC_APM_GRADIENT,
        MC_BREATH,
        MC_GRADIENT,
        MC_STAR,
        MC_NORMALLY,
        MC_BLINK,
        /// <summary>
        /// 0x19, after MC_BLINK at 0x18; the closes stay at 0x1D to 0x1F, leaving 0x1A to 0x1C
        /// unnamed.
        /// </summary>
        MC_APM_REPTILE,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,
    }

    public struct MixCircle
    {
        public byte mode;
        public byte nullA;

        public MC_Breath breath;
        public MC_Light gradient;
        public MC_Light stream;
        public MC_Light star;
        public MC_Light apmGradient;
        public MC_Light apmStream;
        public MC_Normally normally;
        public MC_Breath blink;
        /// <summary>
        /// Uses the same MC_Breath type as breath and blink.
        /// </summary>
        public MC_Breath apm_reptile;
    }
}
