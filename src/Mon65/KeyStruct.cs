/*
 * Holds one key's settings: a mode byte and a lock byte, plus separate mod, prog and media
 * sub-structures side by side.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Forms;
using RenraDex.Keyboard.Mon65;

namespace RenraDex.Keyboard.Mon65
{
	public struct KeyStruct
	{
	    public byte mode;
	    public byte locked;
	    public ModeKeyStruct mod;
	    public ProgKey prog;
	    public MediaKey media;
	}
}
