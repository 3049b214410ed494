/*
 * Offsets in a key-programming packet. Bytes 6 to 10 mean different things per key mode, since
 * KEY_TYPE, KEY_STEP and MEIDA_BYTE all equal 6. KEY_ALL_STEP sits apart at 18.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Keyboard.Mon65;

namespace RenraDex.Keyboard.Mon65

{
	public enum KEY_PROG_INDEX : int
	{
	    PACK_HEAD = 0,
	    MASTER,
	    KEY_CMD_TYPE,
	    KEY_ALL_STEP = 18,
	    KEY_ROW = 3,
	    KEY_COL,
	    KEY_MODE,
	    KEY_TYPE,
	    DES_ROW,
	    DES_COL,
	    DES_MOUSE_BUTTON,
	    DES_MOUSE_X,
	    DES_MOUSE_Y = 12,
	    DES_MOUSE_WHEEL = 14,
	    MODE,
	    KEY_HOT_INTERVAL,
	    //prog
	    KEY_STEP = 6,
	    KEY_IS_ROLL = 8,
	    PROG_NULL,
	    KEY_ROLL_DELAY = 10,
	    //media
	    MEIDA_BYTE = 6,
	    MEIDA_DATA,
	    MEIDA_UP_CLEAR = 8,
	    MEIDA_NULL = 9,
	}
}
