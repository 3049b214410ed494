/*
 * Describes a programmed key sequence as parallel per-step arrays, plus roll settings and up and
 * down counters.
 */
using System;

namespace RenraDex.Keyboard.U98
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

		/// <summary>
		/// Sizes all six arrays to the given count, but the step field itself stays 0 unless the
		/// caller assigns it.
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

		/// <summary>
		/// Leaves every array null and step at 0.
		/// </summary>
		public ProgKey()
		{
		}

		/// <summary>
		/// Arrays are copied element by element only when step is above 0, otherwise the clone gets
		/// null. Because upCnt and downCnt are not copied, they start at 0 in the clone.
		/// </summary>
		public ProgKey Clone()
		{
			return new ProgKey
			{
				step = step,
				isRoll = isRoll,
				isComboMode = isComboMode,
				rollDelay = rollDelay,
				interval = ((step > 0) ? (uint[])interval.Clone() : null),
				type = ((step > 0) ? (byte[])type.Clone() : null),
				keyCol = ((step > 0) ? (byte[])keyCol.Clone() : null),
				keyRow = ((step > 0) ? (byte[])keyRow.Clone() : null),
				mouseButton = ((step > 0) ? (byte[])mouseButton.Clone() : null),
				status = ((step > 0) ? (byte[])status.Clone() : null)
			};
		}
	}
}
