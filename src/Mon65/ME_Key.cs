/*
 * Holds one key's ME settings, marked [Serializable] so that .NET serializers accept it. The
 * fields are the lock and mode bytes, two filler bytes, a custom-color flag with RGB, then the
 * custom block, in the same order as BraveRel Max's ME_KeyStruct.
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


	[System.Serializable]
	public struct ME_Key
	{
	    public byte locked;
	    public byte mode;
	    public byte nullA;
	    public byte nullB;
	    //custom
	    public byte isCustomRGB;
	    public byte r;
	    public byte g;
	    public byte b;
	    //mode only 5
	    public ME_Custom custom;
	}




}
