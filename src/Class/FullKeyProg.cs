/*
 * A serializable grid of Key objects, rows by columns, in which each constructor creates every
 * cell up front so no cell is null.
 */
using System;
using RenraDex.Keyboard.Class;

namespace RenraDex.Keyboard.Class
{
	[Serializable]
	public class FullKeyProg
	{
		public uint uid;

		public uint allStep;

		public Key[,] key;

		public FullKeyProg()
		{
			// The default grid is 5 rows by 16 columns.
			this.key = new Key[5, 16];
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 16; j++)
				{
					this.key[i, j] = new Key();
				}
			}
		}

		public FullKeyProg(byte row_cnt, byte col_cnt)
		{
			this.key = new Key[(int)row_cnt, (int)col_cnt];
			for (int i = 0; i < row_cnt; i++)
			{
				for (int j = 0; j < col_cnt; j++)
				{
					this.key[i, j] = new Key();
				}
			}
		}
	}
}
