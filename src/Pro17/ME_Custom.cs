/*
 * Stores a step sequence as parallel arrays indexed by step, with a delay, column, row and status
 * byte per step. It also keeps the isMulti and isRoll bytes, a rollDelay and up and down counters.
 */
using System;

namespace RenraDex.Keyboard.Pro17
{
    // 全部按键每步信息
    // 此处最大步数，如修改，则说明书也必须修改
    [Serializable]
    public class ME_Custom
    {
        public const int MAX_STEP = 800;
        public byte isMulti;
        public byte isRoll;
        public ushort step; // 步骤数
        public uint rollDelay;
        public uint[] delay; // 0~N1-1：每步间隔
        public byte[] col; // 0~N2-1：列
        public byte[] row; // 0~N3-1：行
        public byte[] status;

        public int upCnt;
        public int downCnt;

        /// <summary>
        /// Sizes all four arrays to the given length but leaves the step field at zero.
        /// </summary>
        public ME_Custom(ushort step)
        {
            this.delay = new uint[step];
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];
        }
        public ME_Custom() { }

        /// <summary>
        /// Scalars are always copied, but the arrays only when step is above zero, as independent
        /// copies. Otherwise the clone's arrays stay null.
        /// </summary>
        public ME_Custom Clone()
        {
            ME_Custom p = new ME_Custom();
            p.isMulti = this.isMulti;
            p.isRoll = this.isRoll;
            p.rollDelay = this.rollDelay;
            p.downCnt = this.downCnt;
            p.upCnt = this.upCnt;
            p.step = this.step;
            if (this.step > 0)
            {
                p.delay = (uint[])this.delay.Clone();
                p.col = (byte[])this.col.Clone();
                p.row = (byte[])this.row.Clone();
                p.status = (byte[])this.status.Clone();
            }
            return p;
        }
    }
}
