/*
 * Light init codes numbered 0 to 4 with no gaps. The numbers overlap INIT_CMD: 0x01, for example,
 * is MT_INIT_CMD here and DEV_INIT there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Forms;
using System.IO.Ports;
using System.Windows.Input;
using System.Diagnostics.Tracing;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Microsoft.Win32;
using Timer = System.Threading.Timer;
using RenraDex.Keyboard.Mon65;

namespace RenraDex.Keyboard.Mon65
{
	public enum LIGHT_INIT_CMD : int
	{
	    MB_INIT_CMD = 0x00,
	    MT_INIT_CMD = 0x01,
	    ME_INIT_CMD = 0x02,
	    MEC_SEQ_INIT_CMD = 0x03,
	    EQ_INIT_CMD = 0x04,
	}

}
