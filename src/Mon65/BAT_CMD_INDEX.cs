/*
 * Names offset 2 for the battery level, the first byte after the pack head (0) and master command
 * (1) slots of the other index enums.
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
	public enum BAT_CMD_INDEX : int
	{
		BAT_LEVEL = 0x2,
	}
}
