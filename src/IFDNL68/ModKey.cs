/*
 * Settings for one mod key, holding key position, mouse button, movement and wheel, mode and
 * interval fields; Clone copies every field into a new instance.
 */
using System;

namespace RenraDex.Keyboard.IFDNL68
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
