/*
 * Plain serializable data classes describe what each key in a 5-row by 14-column grid does. A Key
 * carries mode and lock bytes plus optional ModKey, ProgKey and MediaKey settings. ProgKey stores
 * a recorded sequence as parallel arrays indexed by step. Each settings class offers Clone, so a
 * copy can be edited without touching the source.
 */
using System;

namespace RenraDex.Keyboard.Pro64
{
	[Serializable()]
	public class ModKey
	{
		public byte type;
		public byte keyCol;
		public byte keyRow;
		public byte mouseButton;

		public ushort mouseX;
		public ushort mouseY;
		public byte mouseWheel;
		public byte mode;
		public ushort interval;

		public ModKey Clone()
		{
			return new ModKey
			{
				type = this.type,
				keyCol = this.keyCol,
				keyRow = this.keyRow,
				mouseButton = this.mouseButton,
				mouseX = this.mouseX,
				mouseY = this.mouseY,
				mouseWheel = this.mouseWheel,
				mode = this.mode,
				interval = this.interval
			};
		}
	}
	[Serializable()]
	public class ProgKey
	{
		public const int MAX_PROG_STEP = 800;
		public ushort step;
		public byte isRoll;
		public ushort rollDelay;
		public uint[] interval;
		public byte[] type;
		public byte[] keyCol;
		public byte[] keyRow;
		public byte[] mouseButton;
		//状态：0按下1松开
		public byte[] status;
		public int upCnt;
		public int downCnt;

		/// <summary>
		/// All six per-step arrays get the same length, so index i in each array describes the same
		/// step.
		/// </summary>
		public ProgKey(UInt16 step)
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
		public ProgKey Clone()
		{
			ProgKey c = new ProgKey();
			c.step = this.step;
			c.isRoll = this.isRoll;
			c.rollDelay = this.rollDelay;
			c.downCnt = this.downCnt;
			c.upCnt = this.upCnt;
			// Arrays are copied only when step is above zero; otherwise the clone's arrays stay
			// null. Array Clone on value-type arrays gives independent copies, so editing the
			// clone's steps leaves the source unchanged.
			if (this.step > 0)
			{
				c.interval = (uint[])this.interval.Clone();
				c.type = (byte[])this.type.Clone();
				c.keyCol = (byte[])this.keyCol.Clone();
				c.keyRow = (byte[])this.keyRow.Clone();
				c.mouseButton = (byte[])this.mouseButton.Clone();
				c.status = (byte[])this.status.Clone();
			}
			return c;
		}
	}
	[Serializable()]
	public class MediaKey
	{
		public byte index;
		public byte data;
		public byte is_up_clear;
		public MediaKey Clone()
		{
			return new MediaKey
			{
				index = this.index,
				data = this.data,
				is_up_clear = this.is_up_clear
			};
		}
	}
	[Serializable()]
	public class Key
	{
		public byte mode;
		public byte locked;
		public ModKey mod;
		public ProgKey prog;
		public MediaKey media;
	}
	[Serializable()]
	public class FullKeyProg
	{
		public UInt32 allStep;
	    public Key[,] key;
		public FullKeyProg()
		{
			// Indexed as key[row, col]. Every cell gets an empty Key, but its mod, prog and media
			// stay null until assigned.
			key = new Key[5, 14];
			for (int row = 0; row < 5; row++)
			{
				for (int col = 0; col < 14; col++)
				{
					key[row, col] = new Key();
				}
			}
		}
	}
}
