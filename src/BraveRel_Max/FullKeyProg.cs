/*
 * Holds a fixed 6-by-18 grid of Key objects, each created up front so no cell is null, plus the
 * allStep value.
 */
using System;

namespace RenraDex.Keyboard.BraveRel_Max;

[Serializable]
public class FullKeyProg
{
	public UInt32 allStep;
	public Key[,] key;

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

}
