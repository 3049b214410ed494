/*
 * Builds a 5-by-14 grid of Key objects, each newly created, alongside an allStep count.
 */
using System;

namespace RenraDex.Keyboard.GD64SE
{
	[Serializable]
	public class FullKeyProg
	{
		public FullKeyProg()
		{
			this.key = new Key[5, 14];
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 14; j++)
				{
					this.key[i, j] = new Key();
				}
			}
		}

		public uint allStep;

		public Key[,] key;
	}
}
