/*
 * Serializable data for a per-key lighting and step setup. MixEnter holds a whole-board mode and
 * colour plus a 14 by 5 grid of ME_Key. Each ME_Key has a lock flag, a mode, its own colour and an
 * optional ME_Custom sequence made of parallel delay, column, row and status arrays. ME_Normal is
 * a separate plain colour record.
 */
namespace RenraDex.Keyboard.M64F
{
    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
    [System.Serializable]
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
        /// <summary>
        /// Allocates the four parallel per-step arrays with the given length; index i across them
        /// describes step i.
        /// </summary>
        public ME_Custom(ushort step) {
            delay = new uint[step];
            col = new byte[step];
            row = new byte[step];
            status = new byte[step];
        }
        public ME_Custom() {
        }
        public ME_Custom Clone()
        {
            ME_Custom p = new ME_Custom();
            p.isMulti = this.isMulti;
            p.isRoll = this.isRoll;
            p.rollDelay = this.rollDelay;
            p.step = this.step;
            // The arrays are copied only when step is above 0, so for an empty sequence the
            // clone's arrays stay null; downCnt and upCnt are not copied and start at 0.
            if (this.step > 0) {
                p.delay = (uint[])this.delay.Clone();
                p.col = (byte[])this.col.Clone();
                p.row = (byte[])this.row.Clone();
                p.status = (byte[])this.status.Clone();
            }
            return p;
        }
    }
    [System.Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        private byte reserved1;
        private byte reserved2;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }
    [System.Serializable]
    public class MixEnter
    {
        public const string M1_Path = @"\MeM1.bin";
        public uint uid;
		public uint allStep;
		public byte entireMode;
		public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;

		/// <summary>
		/// The first index runs from 0 to 13 and the second from 0 to 4, the reverse of the [5, 14]
		/// shape of ME_list.keyStr.
		/// </summary>
		public ME_Key[,] key;
		public MixEnter()
		{
            uid = 458754u;
            key = new ME_Key[14,5];
			for(int i =0 ;i<14 ;i++)
				for(int j =0 ;j<5 ;j++)
				{
					// Every slot gets an ME_Key whose custom sequence is null until it is
					// assigned.
					key[i,j] = new ME_Key();
				}

		}
    }
}
