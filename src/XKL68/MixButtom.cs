/*
 * Holds the MB lighting state: the current mode, then one settings block per effect. The fields
 * from eq to helix follow MB_MODE_CMD values 1 to 23 in order, so mode 7 (ROLL) selects roll, the
 * seventh block.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MixButtom
    {
        /// <summary>
        /// mode holds an MB_MODE_CMD value, and nullA pads it to two bytes.
        /// </summary>
        public byte                                     mode;
        public byte                                     nullA;
        public MB_Eq                           eq;
        public MB_Normally                     normally;
        public MB_Breath                       breath;
        public MB_Light                        gradient;
        /// <summary>
        /// Stream and the other MB_Breath slots carry a custom colour flag. Gradient, star and wind
        /// use MB_Light, which has none.
        /// </summary>
        public MB_Breath                        stream;
        public MB_Light                        star;
        public MB_Breath                        roll;
        public MB_Breath                        ripple;
        public MB_Light                        wind;
        public MB_Breath                        wave;
        public MB_Breath                        ladder;
        public MB_Breath                        rain;
        public MB_Associate                    associate;
        public MB_Breath                        cross;
        public MB_Breath                        bump;
        public MB_Breath                        wv;
        public MB_Breath                        rotation;
        public MB_Breath                        blink;
        public MB_Breath                        donut;
        public MB_Breath                        love;
        public MB_Breath                        moba;
        public MB_Breath                        fps;
        public MB_Breath                        helix;
    }
}
