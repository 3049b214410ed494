/*
 * Media setting held as an index and data byte pair; the parameterless form starts at index 1,
 * data 0, and Clone copies both.
 */
using System;

namespace RenraDex.Keyboard.Class
{
	[Serializable]
	public class MediaKey
	{
		public byte index;

		public byte data;

		public MediaKey Clone()
		{
			return new MediaKey
			{
				index = this.index,
				data = this.data
			};
		}

		public MediaKey(byte index, byte data)
		{
			this.index = index;
			this.data = data;
		}

		public MediaKey()
		{
			this.index = 1;
			this.data = 0;
		}
	}
}
