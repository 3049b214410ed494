/*
 * Carries a uid with a two-dimensional MT_Led grid, which is left unallocated.
 */
using System;

namespace RenraDex.Keyboard.YU65
{
	[Serializable]
	public class MixTopIO
	{
		public uint uid;
		public MT_Led[,] led;
	}
}
