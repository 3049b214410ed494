/*
 * Holds one recorded key sequence as four parallel arrays, where entry i of delay, col, row and
 * status all describe step i, plus flag bytes and a roll delay. Clone makes a copy whose arrays
 * are separate from the source's.
 */
using System;

namespace RenraDex.Keyboard.Pro84
{
    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;

        public byte isMulti;

        public byte isRoll;

        public ushort step;

        public uint rollDelay;

        public uint[] delay;

        public byte[] col;

        public byte[] row;

        public byte[] status;

        public int downCnt;

        public int upCnt;

        public ME_Custom(ushort step)
        {
            // Sizes all four arrays to the same length, so any index valid in one is valid in the
            // others.
            delay = new uint[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }

        public ME_Custom()
        {
        }

        public ME_Custom Clone()
        {
            ME_Custom me_Custom = new ME_Custom();
            me_Custom.isMulti = isMulti;
            me_Custom.isRoll = isRoll;
            me_Custom.rollDelay = rollDelay;
            me_Custom.step = step;
            // Arrays are copied only when the step field is positive; otherwise the clone's arrays
            // stay null. downCnt and upCnt are not copied and stay 0 in the clone.
            if (step > 0)
            {
                me_Custom.delay = (uint[]) delay.Clone();
                me_Custom.col = (byte[]) col.Clone();
                me_Custom.row = (byte[]) row.Clone();
                me_Custom.status = (byte[]) status.Clone();
            }
            return me_Custom;
        }
    }
}
