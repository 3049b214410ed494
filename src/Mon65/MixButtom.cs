/*
 * Holds the MB settings and the page codes that select them. The struct has a mode byte and a
 * filler byte, then one block for each of the nine MB_MODE_CMD modes.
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
	public struct MixButtom
	{
		public byte mode;
		public byte nullA;
		public MB_Eq eq;
		public MB_Normally normally;
		public MB_Breath breath;
		public MB_Light gradient;
		public MB_Light stream;
		public MB_Light star;
		public MB_Light roll;
		public MB_Light ripple;
		public MB_Light wind;
	}

	/// <summary>
	/// Page codes are not modes plus 0x10: MB_BREATH is 0x12, but BREATH mode is 3. DC, DC_PLUS and
	/// PWM lie above CLOSE at 0x21 to 0x23.
	/// </summary>
	public enum MixButtomPageCmd : int
	{
	    OPEN = 0x10,
	    MB_EQ,
	    MB_BREATH,
	    MB_STREAM,
	    MB_STAR,
	    MB_NORMALLY,
	    MB_GRADIENT,
	    MB_ROLL,
	    MB_RIPPLE,
		MB_WIND,
		SUB_CLOSE = 0x1D,
	    SUB_CLOSE_OVER,
	    CLOSE,
		DC = 0x21,
		DC_PLUS = 0x22,
		PWM = 0x23,
	}
}
