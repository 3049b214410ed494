/*
 * Head command values. Each is a distinct single bit (0x2, 0x4, 0x8), so no two share a bit.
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
	public enum HEAD_CMD : int
	{
		FAST_CONN = 0x2,
		HAND = 0x4,
		MASTER_PROC = 0x8,
	}
}
