/*
 * Holds one key's remap settings as plain value fields; Clone copies all nine into a new instance,
 * so the copy shares no state with the original.
 */
using System;
using System.Security.Cryptography;

namespace RenraDex.Keyboard.BraveRel
{
	[Serializable]
	public class ModKey
	{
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
				interval = this.interval,
			};
		}

		public byte type;

		public byte keyCol;

		public byte keyRow;

		public byte mouseButton;

		public ushort mouseX;

		public ushort mouseY;

		public byte mouseWheel;

		public byte mode;

		public ushort interval;
	}
}
