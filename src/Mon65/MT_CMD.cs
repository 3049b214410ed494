/*
 * Offsets, mode numbers, page codes and the per-LED struct for MT. MT_INDEX puts COL at 2 before
 * ROW at 3, then region, active flag, mode, and RGB up to 9. MT_Led keeps separate colors for the
 * normally and breath modes and has no speed field.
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
	public enum MT_INDEX : int
	{
	    PACK_HEAD = 0,
	    MASTER,
	    COL,
	    ROW,
	    REGION,
	    ACTIVE,
	    MODE,
	    R,
	    G,
	    B,
	}

	public struct MT_Led
	{
	    public byte actived;
	    public byte mode;
	    public MT_Light normally;
	    public MT_Light breath;
	}

	public struct MT_Light
	{
	    public byte r;
	    public byte g;
	    public byte b;
	}

	public enum MT_MODE_CMD : int
	{
	    NORMALLY = 0x01,
	    BREATH = 0x02,
	    GRADIENT = 0x03,
	}

	public enum MT_NormallyPageCMD : int
	{
	    OPEN = 0x10,
	    SAVE,
	    CANCEL,
	    CLOSE = 0x1F,
	}
}
