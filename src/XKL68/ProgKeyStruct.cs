/*
 * A programmed key sequence, 32 bytes packed. In KEY_PROG_INDEX packets, each leading field sits
 * at its struct offset plus 9, so rollDelay at 4 goes to KEY_ROLL_DELAY at 13.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte isComboMode;
        public ushort rollDelay;
        public byte nullB;
        public byte nullC;
        /// <summary>
        /// Six private 32-bit words reserve 24 bytes of step data.
        /// </summary>
        private uint            progStep1;
        private uint            progStep2;
        private uint            progStep3;
        private uint            progStep4;
        private uint            progStep5;
        private uint            progStep6;
    }

}
