/*
 * MixAttach page codes. MA_RIPPLE (0x11) and MA_LASER (0x12) carry the names of the two
 * MA_MODE_CMD modes, and SUB_CLOSE, SUB_CLOSE_OVER and CLOSE take 0x1D to 0x1F.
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
	public enum MixAttachPageCmd : int
	{
	    OPEN = 0x10,
	    MA_RIPPLE,
	    MA_LASER,
	    SUB_CLOSE = 0x1D,
	    SUB_CLOSE_OVER,
	    CLOSE,
	}
}
