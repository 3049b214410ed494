/*
 * Holds 32 combo key slots, each filled with an empty ComboKey at construction so none is null.
 */
using System;

namespace RenraDex.Keyboard.YU65
{
	[Serializable]
	public class ComboKeyProg
	{
		public uint uid;
		public ushort allStep;
		public byte nullA;
		public byte key_cnt;
		public ComboKey[] key;

		public ComboKeyProg()
		{
			key = new ComboKey[32];
			for (int i = 0; i < 32; i++)
			{
				key[i] = new ComboKey();
			}
		}
	}
}
