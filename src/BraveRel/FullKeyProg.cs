/*
 * Holds a 6×18 grid of Key objects; the constructor creates every cell, so none is null.
 */
using System;

namespace RenraDex.Keyboard.BraveRel
{
	[Serializable]
	public class FullKeyProg
	{
        public uint allStep;

		public FullKeyProg()
		{
			this.key = new Key[6, 18];
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 18; j++)
				{
					this.key[i, j] = new Key();
				}
			}
		}
		public Key[,] key;
	}
}
