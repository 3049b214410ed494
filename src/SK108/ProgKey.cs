/*
 * Stores a programmed key sequence as parallel arrays indexed by step and copies it with
 * independent arrays.
 */
namespace RenraDex.Keyboard.SK108
{
    [System.Serializable]
    public class ProgKey
    {
        /// <summary>
        /// Limit kept as a constant; neither constructor checks it against step.
        /// </summary>
        public const int MAX_PROG_STEP = 600;

        public ushort step;
        public byte isRoll;
        public ushort rollDelay;
        /// <summary>
        /// interval[k], type[k], keyCol[k], keyRow[k], mouseButton[k] and status[k] all describe
        /// step k.
        /// </summary>
        public uint[] interval;
        public byte[] type;
        public byte[] keyCol;
        public byte[] keyRow;
        public byte[] mouseButton;
        public byte[] status;
        public int upCnt;
        public int downCnt;

        /// <summary>
        /// Sizes all six arrays to step but does not assign the step field, which stays 0.
        /// </summary>
        public ProgKey(ushort step)
        {
            this.interval = new uint[(int)step];
            this.type = new byte[(int)step];
            this.keyCol = new byte[(int)step];
            this.keyRow = new byte[(int)step];
            this.mouseButton = new byte[(int)step];
            this.status = new byte[(int)step];
        }

        public ProgKey()
        {
        }

        /// <summary>
        /// Arrays are copied only when step is above 0 and otherwise stay null; upCnt and downCnt
        /// are not copied.
        /// </summary>
        public ProgKey Clone()
        {
            ProgKey progKey = new ProgKey();
            progKey.step = this.step;
            progKey.isRoll = this.isRoll;
            progKey.rollDelay = this.rollDelay;
            if (this.step > (ushort)0)
            {
                progKey.interval = (uint[])this.interval.Clone();
                progKey.type = (byte[])this.type.Clone();
                progKey.keyCol = (byte[])this.keyCol.Clone();
                progKey.keyRow = (byte[])this.keyRow.Clone();
                progKey.mouseButton = (byte[])this.mouseButton.Clone();
                progKey.status = (byte[])this.status.Clone();
            }
            return progKey;
        }
    }
}
