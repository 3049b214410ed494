/*
 * Plain struct carrying mute, master and per-channel volume with an event GUID.
 */
using System;

namespace AudioStateModels
{
	internal struct VolumeState
	{
		public Guid EventContext;

		public bool Muted;

		public float MasterVolume;

		public uint ChannelCount;

		public float ChannelVolume;
	}
}
