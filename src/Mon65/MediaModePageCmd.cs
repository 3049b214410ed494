/*
 * Media-mode page codes: OPEN 0x10, SAVE 0x11, CANCEL 0x12 and CLOSE 0x1F, the same numbers as
 * ModModePageCmd and KeyLayerPageCmd.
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
	public enum MediaModePageCmd : int
	{
	    OPEN = 0x10,
	    SAVE,
	    CANCEL,
	    CLOSE = 0x1F,
	}
}
