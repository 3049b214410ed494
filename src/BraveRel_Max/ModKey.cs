/*
 * Serializable key-or-mouse mapping built only from byte and ushort fields. Clone copies every
 * field into a new instance, so the copy shares nothing with the source.
 */
using System;

namespace RenraDex.Keyboard.BraveRel_Max;

[Serializable]
public class ModKey
{
	public byte type;
	public byte keyCol;
	public byte keyRow;
	public byte mouseButton;
	public ushort mouseX;
	public ushort mouseY;
	public byte mouseWheel;
	public byte mode;
	public ushort interval;

	public ModKey Clone()
	{
		return new ModKey
		{
			type = type,
			keyCol = keyCol,
			keyRow = keyRow,
			mouseButton = mouseButton,
			mouseX = mouseX,
			mouseY = mouseY,
			mouseWheel = mouseWheel,
			mode = mode,
			interval = interval
		};
	}
}
