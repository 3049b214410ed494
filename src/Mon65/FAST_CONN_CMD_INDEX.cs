/*
 * Fast-connect packet offsets. The spec-gain run starts at 11 and stops before
 * FC_LIGHT_SYNC_ACTIVE at 0x11 (17), which leaves six bytes.
 */
using System.IO.Ports;
using Microsoft.Win32;
using RenraDex.Keyboard.Mon65;

namespace RenraDex.Keyboard.Mon65
{
	public enum FAST_CONN_CMD_INDEX : int
	{
		FC_DEV_MODE = 0x02,
		FC_MB_ACTIVE,
		FC_MB_MODE,
		FC_EQ_STREAM_SPEED,
		FC_EQ_SPEC_SPEED = 7,
		FC_EQ_SPEC_COUNT = 9,
		FC_EQ_MAIN_GAIN,
		FC_EQ_SPEC_GAIN,
		FC_LIGHT_SYNC_ACTIVE = 0x11,
		FC_ROM_VERSION,
	}

}
