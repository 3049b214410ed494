/*
 * MC page codes and the MC settings block.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MixCirclePageCmd
    {
        /// <summary>
        /// Page codes run from 0x11 to 0x18 in an order unlike MC_MODE_CMD: APM_GRADIENT is 1, but
        /// MC_APM_GRADIENT is 0x13.
        /// </summary>
        OPEN = 0x10,
        MC_APM_STREAM,
        MC_STREAM,
        MC_APM_GRADIENT,//流光彩虹
        MC_BREATH,
        MC_GRADIENT,//渐变
        MC_STAR,//星星
        MC_NORMALLY,
        MC_BLINK,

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
        /// <summary>
        /// Reuses MC_Breath, so blink carries a colour and one speed.
        /// </summary>
        public MC_Breath blink;
    }
}
