/*
 * Stores a programmed key sequence as parallel per-step arrays (interval, type, column, row, mouse
 * button, up/down status) together with roll settings. ProgStep reads single steps from these
 * arrays and writes their intervals.
 */
using System;

namespace RenraDex.Keyboard.SK98
{
    [Serializable]
    public class ProgKey
    {
        public const int MAX_PROG_STEP  = 800;

        // prog key
        public ushort step;       
        public byte isRoll;
        public ushort rollDelay;
        public uint[] interval; // unit : 1ms
        public byte[] type;
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;      // 0 : UP, 1 DOWN
        public int upCnt;
        public int downCnt;
        /// <summary>
        /// Sizes all six arrays to the argument, so indexes 0 to step-1 are valid. The parameter
        /// shadows the step field, which this constructor does not assign.
        /// </summary>
        public ProgKey(ushort step)
        {
            interval = new uint[step];
            type = new byte[step];
            keyCol = new byte[step];
            keyRow = new byte[step];
            mouseButton = new byte[step];
            status = new byte[step];
        }
        public ProgKey()
        {

        }
        /// <summary>
        /// Copies the scalars, and copies the arrays only when step is above zero. With step 0, the
        /// clone's arrays stay null. Array.Clone on these value-type arrays yields arrays
        /// independent of the originals.
        /// </summary>
        public ProgKey Clone()
        {
            ProgKey p = new ProgKey();
            p.step = step;
            p.isRoll = isRoll;
            p.rollDelay = rollDelay;
            if (step > 0) {
                p.interval = (uint[])interval.Clone();
                p.type = (byte[])type.Clone();
                p.keyCol = (byte[])keyCol.Clone();
                p.keyRow = (byte[])keyRow.Clone();
                p.mouseButton = (byte[])mouseButton.Clone();
                p.status = (byte[])status.Clone();
            }

            return p;
        }
    }
}
