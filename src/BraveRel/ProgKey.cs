/*
 * Stores a sequence of steps as six parallel arrays, where one index across all six describes one
 * step; ProgStep reads a single index, and Clone makes an independent copy.
 */
using System;
using System.Security.Cryptography;

namespace RenraDex.Keyboard.BraveRel
{
	[Serializable]
	public class ProgKey
	{ 
		public const int MAX_PROG_STEP = 1000;

		/// <summary>
		/// Sizes every array to step entries but leaves the step field at 0. Clone copies the
		/// arrays only when step &gt; 0, so callers must set step as well or the clone's arrays
		/// stay null.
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

		public ProgKey Clone()
		{
			// upCnt and downCnt are not copied and start at 0 in the clone.
			var ret = new ProgKey
			{
				step = this.step,
				isRoll = this.isRoll,
				rollDelay = this.rollDelay
			};

			if (this.step > 0)
			{
				ret.interval = (uint[])this.interval.Clone();
				ret.type = (byte[])this.type.Clone();
				ret.keyCol = (byte[])this.keyCol.Clone();
				ret.keyRow = (byte[])this.keyRow.Clone();
				ret.mouseButton = (byte[])this.mouseButton.Clone();
				ret.status = (byte[])this.status.Clone();
			}
			return ret;
		}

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
