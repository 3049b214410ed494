/*
 * Flag values for device states; the mask value 7 is 1|2|4, all three bits.
 */
using System;

namespace CoreAudioApi
{
	[Flags]
	public enum EDeviceState : uint
	{
		DEVICE_STATE_ACTIVE = 1u,
		DEVICE_STATE_UNPLUGGED = 2u,
		DEVICE_STATE_NOTPRESENT = 4u,
		DEVICE_STATEMASK_ALL = 7u,
	}
}
