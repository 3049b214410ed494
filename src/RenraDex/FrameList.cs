/*
 * Frame list data: an array of frames, each with a type, a picture id, a frame index and a GIF
 * delay.
 */
using System;
using System.Security;

namespace RenraDex
{
	public struct frame_list_t
	{
		public frame_t[] frame;
	}

	[Serializable]
	public struct frame_t
	{
		public byte empty_start_end;
		public byte type;
		public ushort pic_uid;
		public ushort frame_index;
		public ushort gif_delay;
	}
}
