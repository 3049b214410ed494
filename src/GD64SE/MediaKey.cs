/*
 * Holds three media-key bytes; Clone returns a new instance copying index, data and is_up_clear.
 */
using System;

namespace RenraDex.Keyboard.GD64SE
{
	[Serializable]
	public class MediaKey
	{
		public MediaKey Clone()
		{
			return new MediaKey
			{
				index = this.index,
				data = this.data,
				is_up_clear = this.is_up_clear
			};
		}

		public byte index;

		public byte data;

		public byte is_up_clear;
	}
}
