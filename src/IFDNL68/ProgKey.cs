/*
 * A key's program as parallel arrays indexed by step, one entry per action, plus the step count
 * and roll settings.
 */
using System;

namespace RenraDex.Keyboard.IFDNL68
{
	[Serializable]
	public class ProgKey
	{
		public const int MAX_PROG_STEP = 600;
		public ushort step;
		public byte isRoll;
		public ushort rollDelay;

		public uint[] interval;
		public byte[] type;
		public byte[] keyCol;
		public byte[] keyRow;
		public byte[] mouseButton;
		public byte[] status;
		public int upCnt;
		public int downCnt;

		/// <summary>
		/// Allocates all six per-step arrays at length step; the parameterless constructor leaves
		/// them null.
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
		/// Copies the scalars and clones arrays only when step is above zero, so a zero-step
		/// program's copy keeps null arrays.
		/// </summary>
		public ProgKey Clone()
		{
			ProgKey progKey = new ProgKey();
			progKey.step = this.step;
			progKey.isRoll = this.isRoll;
			progKey.rollDelay = this.rollDelay;
			if (this.step > 0)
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
