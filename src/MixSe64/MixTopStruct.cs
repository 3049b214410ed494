/*
 * MT page codes and a two-dimensional LED grid; IMPORT and EXPORT take 0x18 and 0x19, between
 * GRADIENT and RESET.
 */
namespace RenraDex.Keyboard.MixSe64
{
    public enum MixTopPageCmd
    {
        OPEN = 0x10,
        NORMALLY,
        BREATH,
        GRADIENT,

        IMPORT = 0x18,
        EXPORT,

        RESET = 0x1B,

        SELECTOR_RETURN,
        SUB_CLOSE,
        SUB_CLOSE_OVER,
        CLOSE,
    }

    public struct MixTop
    {
        /// <summary>
        /// Null in default(MixTop), and shared between copies.
        /// </summary>
        public MT_Led[,] led;
    }
}
