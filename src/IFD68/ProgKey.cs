using System;

namespace RenraDex.Keyboard.IFD68
{
    /// <summary>
    /// A recorded macro. Entry i of interval, type, keyCol, keyRow, mouseButton and status together
    /// describe step i. All six arrays must have the same length, and that length must be at least
    /// step.
    /// </summary>
    [Serializable]
    public class ProgKey
    {
        public const int MAX_PROG_STEP = 800;
        public ushort step;             // 步骤数
        public byte isRoll;             // 是否循环 0不循环 1循环
        public ushort rollDelay;        // 循环延时 单位 毫秒
        public uint[] interval;  // 步骤 毫秒
        public byte[] type;              // 步骤类型 0键盘 1鼠标
        public byte[] keyCol;         // 步骤列
        public byte[] keyRow;         // 步骤行
        public byte[] mouseButton;
        public byte[] status;           // 状态 0 up 1down
        public int upCnt;
        public int downCnt;

        /// <summary>
        /// Sizes all six arrays to the given length, but does not set this.step, which stays 0. The
        /// caller must assign step itself, or Clone will copy no arrays. MAX_PROG_STEP is not
        /// checked here.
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

        /// <summary>
        /// The parameterless constructor leaves every array null. Only use it when step stays 0 or
        /// the arrays are assigned afterwards.
        /// </summary>
        public ProgKey()
        {
        }

        /// <summary>
        /// 复制一个备份
        /// </summary>
        public ProgKey Clone()
        {
            ProgKey newProgKey = new ProgKey();
            newProgKey.step = this.step;
            newProgKey.isRoll = this.isRoll;
            newProgKey.rollDelay = this.rollDelay;
            // With step 0 the arrays are not copied, so the clone's arrays are null even if the
            // source had them allocated. Because the elements are numbers, Array.Clone gives
            // independent copies. upCnt and downCnt are not copied and start at 0 in the clone.
            if (this.step > 0)
            {
                newProgKey.interval = (uint[])this.interval.Clone();
                newProgKey.type = (byte[])this.type.Clone();
                newProgKey.keyCol = (byte[])this.keyCol.Clone();
                newProgKey.keyRow = (byte[])this.keyRow.Clone();
                newProgKey.mouseButton = (byte[])this.mouseButton.Clone();
                newProgKey.status = (byte[])this.status.Clone();
            }
            return newProgKey;
        }
    }
}
