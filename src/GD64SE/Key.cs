/*
 * Groups one key's mode and locked bytes with its mod, prog and media settings.
 */
using System;

namespace RenraDex.Keyboard.GD64SE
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
