/*
 * MB page codes and the MB settings block, which keeps one settings struct per effect side by side
 * behind a single mode byte.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MixButtomPageCmd
    {
        /// <summary>
        /// These page codes do not follow MB_MODE_CMD: MB_BREATH is 0x12 while BREATH is 3.
        /// </summary>
        OPEN = 0x10,
        MB_EQ,
        MB_BREATH,//呼吸
        MB_STREAM,
        MB_STAR,//星星
        MB_NORMALLY,
        MB_GRADIENT,
        MB_ROLL,
        MB_RIPPLE,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER,
        CLOSE = 0x1F,
    }

    public struct MixButtom
    {
        public byte mode;
        /// <summary>
        /// A pad byte; eq, which holds 16-bit speeds, starts at offset 2.
        /// </summary>
        public byte nullA;
        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient;
        public MB_Light stream;
        public MB_Light star;
        public MB_INDICATOR indicator;
        public MB_Light apm_gradient;
        public MB_Breath apm_hit;
    }
}
