/*
 * Stores a media key's index and data bytes; Clone copies both into a new instance.
 */
using System;

namespace RenraDex.Keyboard.U98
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
				index = index,
				data = data
			};
		}

		public MediaKey(byte index, byte data)
		{
			this.index = index;
			this.data = data;
		}

		/// <summary>
		/// The parameterless constructor sets index to 1, not 0.
		/// </summary>
		public MediaKey()
		{
			index = 1;
			data = 0;
		}
	}
}
