/*
 * Groups one key's mode and locked bytes with its mod, prog and media settings; new Key() leaves
 * those three null.
 */
using System;

namespace RenraDex.Keyboard.U98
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
