/*
 * MB page codes and a settings block with one struct per effect, side by side behind a single mode
 * byte.
 */
namespace RenraDex.Keyboard.MixSe64
{
    public enum MixButtomPageCmd
    {
        OPEN = 0x10,
        MB_EQ,
        MB_BREATH,
        MB_STREAM,
        MB_STAR,
        MB_NORMALLY,
        MB_GRADIENT,
        MB_ROLL,
        MB_RIPPLE,
        MB_WIND,
        MB_WAVE,
        MB_LADDER,
        MB_RAIN,
        /// <summary>
        /// Counting up from OPEN puts MB_ASSOCIATE at 0x1D, the SUB_CLOSE value in other page
        /// enums; here the close codes are 0xED to 0xEF.
        /// </summary>
        MB_ASSOCIATE,

        SUB_CLOSE = 0xED,
        SUB_CLOSE_OVER,
        CLOSE = 0xEF,
    }

    public struct MixButtom
    {
        public byte mode;
        public byte nullA;
        public MB_Eq eq;
        public MB_Normally normally;
        public MB_Breath breath;
        public MB_Light gradient;
        public MB_Light stream;
        public MB_Light star;
        public MB_Light roll;
        public MB_Light ripple;
        public MB_Light wind;
        /// <summary>
        /// wave, ladder and rain share the MB_Breath type, while roll, ripple and wind use
        /// MB_Light.
        /// </summary>
        public MB_Breath wave;
        public MB_Breath ladder;
        public MB_Breath rain;
        public MB_Associate associate;
    }
}
