/*
 * Field order follows KEY_PROG_INDEX from KEY_TYPE (6): row 7, column 8, mouse button 9, X 10, Y
 * 12, wheel 14, mode 15 and interval 16.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Forms;
using RenraDex.Keyboard.Mon65;

namespace RenraDex.Keyboard.Mon65

{
	public struct ModeKeyStruct
	{
		public byte type;
		public byte keyRow;
		public byte keyCol;
		public byte mouseButton;
		public ushort mouseX;
		public ushort mouseY;
		public byte mouseWheel;
		public byte mode;
		public ushort interval;
	}
}
