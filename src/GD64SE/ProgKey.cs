/*
 * Stores a recorded sequence as parallel arrays in which index i describes step i in all six
 * arrays. The sized constructor allocates each array with the given length but leaves step at
 * zero. The parameterless constructor leaves the arrays null.
 */
using System;

namespace RenraDex.Keyboard.GD64SE
{
	[Serializable]
	public class ProgKey
	{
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
		/// Arrays are copied only when step is above zero, so they must exist whenever step is set.
		/// upCnt and downCnt are not copied, so the clone starts both at zero.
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

		public const int MAX_PROG_STEP = 800;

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
	}
}
