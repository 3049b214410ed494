/*
 * Offsets in a CRC packet: the layer byte at 2, then the CRC value from 3. The CRC command codes
 * themselves are in MASTER_CMD (0xC1, 0xC2, 0xC5).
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
	public enum CRC_INDEX : int
	{
		CRC_LAYER = 0x2,
		CRC_VALUE,
	}
}
