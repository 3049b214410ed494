/*
 * MT page codes and per-LED settings; each MT_Led is 8 bytes: active flag, mode, then the normally
 * and breath RGB.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY,
        BREATH,
        GRADIENT,

        RESET = 0x1B,

        SELECTOR_RETURN,
        SUB_CLOSE,
        SUB_CLOSE_OVER,
        CLOSE,
    }

    public struct MT_Light
    {
        public byte r;
        public byte g;
        public byte b;
    }

    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }

    public struct MixTop
    {
        /// <summary>
        /// An array reference: default(MixTop) holds null here, and copies of MixTop share one
        /// array.
        /// </summary>
        public MT_Led[] led;
    }
}
