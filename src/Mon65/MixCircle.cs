/*
 * Holds the MC settings: a mode byte and a filler byte, then one block for each of the ten
 * MC_MODE_CMD modes. eq uses MB_Eq, and blink and apm_reptile use MC_Breath.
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
	public struct MixCircle
	{
	    public byte mode;
		public byte nullA;
		public MB_Eq eq;
		public MC_Breath breath;
	    public MC_Light gradient;
	    public MC_Light stream;
	    public MC_Light star;
		public MC_Light apmGradient;
		public MC_Light apmStream;
		public MC_Normally normally;
		public MC_Breath blink;
		public MC_Breath apm_reptile;
	}

	/// <summary>
	/// Order differs from MC_MODE_CMD: MC_APM_STREAM is 0x11 though APM_STREAM is 3, and MC_EQ is
	/// 0x1A though EQ is 1.
	/// </summary>
	public enum MixCirclePageCmd : int
	{
	    OPEN = 0x10,
		MC_APM_STREAM,
		MC_STREAM,
		MC_APM_GRADIENT,
		MC_BREATH,
		MC_GRADIENT,
		MC_STAR,
		MC_NORMALLY,
		MC_BLINK,
		MC_APM_REPTILE,
		MC_EQ,
		SUB_CLOSE = 0x1D,
		SUB_CLOSE_OVER,
		CLOSE,
	}
}
