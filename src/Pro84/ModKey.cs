using System;

namespace RenraDex.Keyboard.Pro84
{
	/// <summary>
	/// Being [Serializable], field names and types shape the serialized form. Any field added here
	/// must also be copied in Clone.
	/// </summary>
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
}
