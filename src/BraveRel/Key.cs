/*
 * Stores one key's mode and locked bytes plus its ModKey and ProgKey settings.
 */
using System;
using System.Security.Cryptography;

namespace RenraDex.Keyboard.BraveRel
{
	[Serializable]
	public class Key
	{
		public byte mode;

		public byte locked;

		public ModKey mod;

		public ProgKey prog;
	}
}
