/*
 * Three-byte media-key setting; Clone returns a new instance with all three fields copied.
 */
using System;

namespace RenraDex.Keyboard.IFDNL68
{
	[Serializable]
	public class MediaKey
	{
		public byte index;
		public byte data;
		public byte is_up_clear;

		public MediaKey Clone()
		{
			return new MediaKey
			{
				index = this.index,
				data = this.data,
				is_up_clear = this.is_up_clear
			};
		}
	}
}
