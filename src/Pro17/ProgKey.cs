/*
 * Stores a programmed sequence as six parallel arrays indexed by step: interval, type, column,
 * row, mouse button and status. ProgStep reads one index of them for display and writes interval
 * back into it.
 */
using System;

namespace RenraDex.Keyboard.Pro17
{
    [Serializable]
    public class ProgKey
    {
        public const Int32 MAX_PROG_STEP = 500;

        public ushort step;

        public byte isRoll;
        public ushort rollDelay;

        public uint[] interval;

        public byte[] type;
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton; //鼠标按键和鼠标滚动

        public byte[] status;

        public int upCnt;
        public int downCnt;

        /// <summary>
        /// Sizes every array to the given length but does not assign the step field, which stays
        /// zero.
        /// </summary>
        public ProgKey(ushort step)
        {
            this.interval = new uint[step];
            this.type = new byte[step];
            this.keyCol = new byte[step];
            this.keyRow = new byte[step];
            this.mouseButton = new byte[step];
            this.status = new byte[step];
        }

        public ProgKey()
        {
        }

        /// <summary>
        /// Arrays are copied only when step is above zero, as independent copies. Otherwise the
        /// clone's arrays stay null.
        /// </summary>
        public ProgKey Clone()
        {
            ProgKey p = new ProgKey();
            p.step = this.step;
            p.isRoll = this.isRoll;
            p.rollDelay = this.rollDelay;
            p.downCnt = this.downCnt;
            p.upCnt = this.upCnt;
            if (this.step > 0)
            {
                p.interval = (uint[])this.interval.Clone();
                p.type = (byte[])this.type.Clone();
                p.keyCol = (byte[])this.keyCol.Clone();
                p.keyRow = (byte[])this.keyRow.Clone();
                p.mouseButton = (byte[])this.mouseButton.Clone();
                p.status = (byte[])this.status.Clone();
            }
            return p;
        }
    }
}
