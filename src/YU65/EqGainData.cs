/*
 * Carries a uid with signed gain arrays, which are left unallocated here.
 */
using System;

namespace RenraDex.Keyboard.YU65
{
	[Serializable]
	public class EqGainData
	{
		public uint uid;
		public sbyte[] main_gain;
		public sbyte[,] gain;
	}
}
