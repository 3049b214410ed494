/*
 * Combinable bit flags for hardware support of volume, mute and metering.
 */
using System;

namespace CoreAudioApi
{
	[Flags]
	public enum EEndpointHardwareSupport
	{
		Volume = 1,
		Mute = 2,
		Meter = 4,
	}
}
