/*
 * Master command codes for this model. They match the BraveRel Max MASTER_CMD, except that this
 * set adds SAVE_END (0xFE, the same value as INIT_CMD.INIT_END) and has no G24_ID, INDICATOR or
 * ME_HOOK. As there, declaration order is not numeric order.
 */
using System.Threading;
using System.IO.Ports;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics.Tracing;
using System.Windows.Forms;
using Timer = System.Threading.Timer;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Microsoft.Win32;
using RenraDex.Keyboard.Mon65;

namespace RenraDex.Keyboard.Mon65
{
    public enum MASTER_CMD: int
	{
		KEY_M1_CRC = 0xC1,
		KEY_M2_CRC = 0xC2,
		ME_CRC = 0xC5,

		DRIVER_INIT = 0x00,
		SLAVE_INIT = 0x01,
		DEV = 0x02,
		KEY_LAYER = 0x0C,
		KEY = 0x03,
		KEY_SEQ = 0x04,
		MB = 0x05,
		MB_EQ = 0x06,
		MA = 0x07,
		MT = 0x08,
		ME = 0x09,
		ME_SEQ = 0x0A,
		MC = 0x0B,

		BAT = 0xB1,
		HOOK_OP = 0xE1,
		HOOK_ED = 0xE2,
		DRIVER_OP = 0xF1,
		DRIVER_ED = 0xF2,
		FN_OP = 0xF3,
		FN_ED = 0xF4,
		PLAY_NEXT = 0xF5,
		PLAY_PREVIOUS = 0xF6,
		PLAY_PAUSE = 0xF7,
		SAVE_END = 0xFE,
		FACTORY_RESET = 0xCC,
		IAP_MODE = 0xDD,
	}
}
