/*
 * Holds a grid of Key objects with uid and allStep values. Each cell gets its own new Key, so
 * every index in range is non-null right after construction.
 */
using System;

namespace RenraDex.Keyboard.U98
{
	[Serializable]
	public class FullKeyProg
	{
		public uint uid;
		public uint allStep;
		public Key[,] key;

		/// <summary>
		/// The default grid is 6 rows by 18 columns, which gives 108 keys.
		/// </summary>
		public FullKeyProg()
		{
			key = new Key[6, 18];
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 18; j++)
				{
					key[i, j] = new Key();
				}
			}
		}

		public FullKeyProg(byte row_cnt, byte col_cnt)
		{
			key = new Key[row_cnt, col_cnt];
			for (int i = 0; i < row_cnt; i++)
			{
				for (int j = 0; j < col_cnt; j++)
				{
					key[i, j] = new Key();
				}
			}
		}
	}
}
