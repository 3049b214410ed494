/*
 * Serializable per-key record: mode and locked bytes plus ModKey and ProgKey references, which
 * start null.
 */
using System;

namespace RenraDex.Keyboard.BraveRel_Max;

[Serializable]
public class Key
{
	public byte mode;
	public byte locked;
	public ModKey mod;
	public ProgKey prog;
}
