/*
 * Per-key settings: two bytes plus mod, prog and media parts.
 */
using System;

namespace RenraDex.Keyboard.IFDNL68
{
	[Serializable]
	public class Key
	{
		public byte mode;
		public byte locked;
		public ModKey mod;
		public ProgKey prog;
		public MediaKey media;
	}
}
