/*
 * Holds a 5 by 15 grid of Key settings, each filled with a fresh Key at construction.
 */
using System;

namespace RenraDex.Keyboard.IFDNL68
{
	[Serializable]
	public class FullKeyProg
	{
		public uint allStep;
		public Key[,] key;

		public FullKeyProg()
		{
			this.key = new Key[5, 15];
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 15; j++)
				{
					this.key[i, j] = new Key();
				}
			}
		}
	}
}
