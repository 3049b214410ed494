/*
 * Holds the MT LED settings in a two-dimensional grid, with the MixTop page codes. NORMALLY to
 * GRADIENT (0x11 to 0x13), minus 0x10, give the MT_MODE_CMD values 1 to 3.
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
	public struct MixTop
	{
	    public MT_Led[,] led;
	}

	public enum MixTopPageCmd : int
	{
	    OPEN = 0x10,
	    NORMALLY,
	    BREATH,
	    GRADIENT,
	    RESET = 0x1B,
	    SELECTOR_RETURN,
	    SUB_CLOSE,
	    SUB_CLOSE_OVER,
	    CLOSE,
	}
}
