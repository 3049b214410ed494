/*
 * Holds a custom key sequence as four parallel per-step arrays (delay, column, row, press status)
 * plus multi and roll settings. The sized constructor allocates every array to the given length.
 * Clone copies the scalars and the arrays.
 */
using System;


namespace RenraDex.Keyboard.Mix64
{
    [Serializable]
    public class ME_Custom
    {
        public ME_Custom(ushort step)
        {
            this.delay = new uint[step];
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];
        }
        public ME_Custom() { }
        public ME_Custom Clone()
        {
            ME_Custom other = new ME_Custom();
            other.isMulti = this.isMulti;
            other.isRoll = this.isRoll;
            other.rollDelay = this.rollDelay;
            other.step = this.step;
            // The copy depends on step, not on array length. A source with step 0 yields a copy
            // whose four arrays are null.
            if (this.step > 0)
            {
                other.delay = (uint[])this.delay.Clone();
                other.col = (byte[])this.col.Clone();
                other.row = (byte[])this.row.Clone();
                other.status = (byte[])this.status.Clone();
            }
            return other;
        }

        public const int MAX_STEP = 800;
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
        public uint[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;
        public int downCnt, upCnt;
    }
}
