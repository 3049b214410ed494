/*
 * Holds a programmed sequence as six equal-length per-step arrays plus roll and combo settings.
 * The step constructor allocates the arrays, and Clone deep-copies them.
 */
using System;

namespace RenraDex.Keyboard.Class
{
	[Serializable]
	public class ProgKey
	{
		public const int MAX_PROG_STEP = 600;

		public ushort step;

		public byte isRoll;

		public byte isComboMode;

		public ushort rollDelay;

		public uint[] interval;

		public byte[] type;

		public byte[] keyCol;

		public byte[] keyRow;

		public byte[] mouseButton;

		public byte[] status;

		public int upCnt;

		public int downCnt;

		public ProgKey(ushort step)
		{
			// Each array gets step entries; with step 0 they are empty, not null, and this
			// constructor does not assign the step field.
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

		public ProgKey Clone()
		{
			ProgKey progKey = new ProgKey();
			progKey.step = this.step;
			progKey.isRoll = this.isRoll;
			progKey.isComboMode = this.isComboMode;
			progKey.rollDelay = this.rollDelay;
			// With step 0 the clone keeps null arrays. Element types are values, so Array.Clone
			// gives independent copies. upCnt and downCnt are not copied and stay 0.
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
