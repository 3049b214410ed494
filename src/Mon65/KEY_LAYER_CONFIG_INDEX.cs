/*
 * Offsets in a key-layer packet: KEY_LAYER at 2, the layer-1 active flag at 3, and the row and
 * column of the layer key at 4 and 5.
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
	public enum KEY_LAYER_CONFIG_INDEX : int
	{
	    PACK_HEAD = 0,
	    MASTER,
	    KEY_LAYER,
	    KEY_LAYER1_ACTIVE,
	    LAYER_KEY_ROW,
	    LAYER_KEY_COL,
	}
}
