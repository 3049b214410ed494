/*
 * Holds a key's modifier setting as nine plain value fields: key position, mouse button, X and Y,
 * wheel, mode and interval. Because none is a reference, a Clone shares nothing with its source.
 */
using System;

namespace RenraDex.Keyboard.Class
{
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
				type = this.type,
				keyCol = this.keyCol,
				keyRow = this.keyRow,
				mouseButton = this.mouseButton,
				mouseX = this.mouseX,
				mouseY = this.mouseY,
				mouseWheel = this.mouseWheel,
				mode = this.mode,
				interval = this.interval
			};
		}
	}
}
