/*
 * Init command codes and the offsets of an init packet. INIT_START is 0x00 and INIT_END is 0xFE.
 * The CRC init codes reuse MASTER_CMD's 0xC1, 0xC2 and 0xC5.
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
	public enum INIT_CMD: int
	{
	    KEY_M1_CRC_INIT = 0xC1,
	    KEY_M2_CRC_INIT = 0xC2,
	    ME_CRC_INIT = 0xC5,

	    INIT_START = 0x00,
	    DEV_INFO = 0xF0,
	    DEV_INIT = 0x01,
	    LAYER_KEY_INIT = 0x0C,
	    KEY_M1_INIT = 0x02,
	    KEY_M1_SEQ_INIT = 0x03,
	    KEY_M2_INIT = 0x04,
	    KEY_M2_SEQ_INIT = 0x05,
	    MB_INIT = 0x06,
	    MT_INIT = 0x07,
	    ME_INIT = 0x08,
	    ME_SEQ_INIT = 0x0A,
	    MC_INIT = 0x09,
		MA_INIT = 0x0B,
		INIT_END = 0xFE,

		DRIVER_SLAVE_TEST = 0xEE,
	}

	/// <summary>
	/// The packet counts at 3 and 5 take two bytes each, so the last-packet size is at 7 and the
	/// data starts at 8.
	/// </summary>
	public enum INIT_INDEX : int
	{
	    PACK_HEAD = 0,
	    MASTER,
	    INIT_MODE,
	    INIT_ALL_PACK_CNT,
	    INIT_CUR_PACK_CNT = 5,
	    INIT_LAST_PACK_SIZE = 7,
	    INIT_DATA,
	}
}
