/*
 * One key's settings; new Key() leaves mod, prog and media null.
 */
using System;

namespace RenraDex.Keyboard.Class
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
