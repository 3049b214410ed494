/*
 * Page codes for the full-key programming page, and the struct that holds its state: a CRC value,
 * a step total and a two-dimensional grid of KeyStruct.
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
	public enum FullKeyProgPageCmd : int
	{
	    OPEN = 0x10,
	    MOD,
	    PROG,
	    MEDIA,
	    RESET = 0x15,
	    LOCK,
	    SELECTOR_RETURN,
	    SUB_CLOSE = 0x1D,
	    SUB_CLOSE_OVER,
	    CLOSE,
	}

	public struct FullKeyProgStruct
	{
	    public uint crcValue;
	    public uint allStep;
	    /// <summary>
	    /// The struct does not size this grid, so it stays null until an array is assigned.
	    /// </summary>
	    public KeyStruct[,] key;
	}
}
