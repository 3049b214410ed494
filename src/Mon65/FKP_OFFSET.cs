/*
 * Holds a single offset, 8, the same value as INIT_INDEX.INIT_DATA.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Forms;
using RenraDex.Keyboard.Mon65;

namespace RenraDex.Keyboard.Mon65

{
	public enum FKP_OFFSET : int
	{
	    INIT_STRUCT_OFFSET = 8,
	}
}
