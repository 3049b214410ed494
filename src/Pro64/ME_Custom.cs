/*
 * Holds one recorded key sequence as four parallel per-step arrays (delay, col, row, status),
 * where one index is one step, plus flags and counters. Clone returns a copy whose arrays are
 * separate from this object's.
 */
using System;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// Runtime serialization covers every public field, including the four arrays.
    /// </summary>
    [Serializable()]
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
            // All four arrays get the same length, so one index addresses the same step in each of
            // them.
            delay = new uint[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }
        public ME_Custom()
        {
        }
        /// <summary>
        /// Copies the arrays only when step &gt; 0. With step 0 the copy keeps null arrays even if
        /// the source had them.
        /// </summary>
        public ME_Custom Clone()
        {
            var t = new ME_Custom();
            t.isMulti = isMulti;
            t.isRoll = isRoll;
            t.rollDelay = rollDelay;
            t.downCnt = downCnt;
            t.upCnt = upCnt;
            t.step = step;
            if (step > 0)
            {
                // Array Clone copies the element values, so editing the copy's arrays leaves this
                // object's arrays unchanged.
                t.delay = (uint[])delay.Clone();
                t.col = (byte[])col.Clone();
                t.row = (byte[])row.Clone();
                t.status = (byte[])status.Clone();
            }
            return t;
        }
    }
}
