/*
 * MixEnter page codes for this model. SINGLE to PROG take 0x11 to 0x15, then RESET jumps to 0x1A,
 * so LOCK is 0x1B and SELECTOR_RETURN is 0x1C, just below SUB_CLOSE.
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
	public enum MixEnterPageCmd : int
	{
	    OPEN = 0x10,
	    SINGLE,
	    AREA,
	    LAZER,
	    RIPPLE,
	    PROG,
	    RESET = 0x1A,
	    LOCK,
	    SELECTOR_RETURN,
	    SUB_CLOSE = 0x1D,
	    SUB_CLOSE_OVER,
	    CLOSE,
	}
}
