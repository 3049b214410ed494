using System.Threading;
using static RenraDex.HotkeyEditor.HotkeyEditor;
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
	public enum ME_CustomPageCMD : int
	{
	    OPEN = 0x10,
	    SAVE,
	    RECORD,
	    COMPLETE,
	    MOUSE_HOOK_PAUSE,
	    MOUSE_HOOK_RESUME,
	    APPLY_DELAY = 0x16,
	    CANCEL_DELAY,
	    CLOSE = 0x1F,
	}

	/// <summary>
	/// KEY_COL comes before KEY_ROW. STEP data starts at 18.
	/// </summary>
	public enum ME_INDEX : int
	{
	    PACK_HEAD = 0,
	    MASTER,
	    ME_CMD,
	    ME_ALL_STEP,
	    KEY_COL = 5,
	    KEY_ROW,
	    IS_LOCK,
	    MODE,
	    IS_CUSTOM_RGB,
	    LED_R,
	    LED_G,
	    LED_B,
	    IS_ROLL,
	    ROLL_DELAY,
	    STEP = 18,
	}

	public struct ME_KeyStruct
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
	    public ME_CustomStruct custom;
	}

	/// <summary>
	/// CUSTOM is 5, the mode that uses ME_KeyStruct.custom.
	/// </summary>
	public enum ME_MODE_CMD : int
	{
	    SINGLE = 0x01,
	    AREA,
	    LAZER,
	    RIPPLE,
	    CUSTOM,
	}

	public enum ME_NormalPageCMD : int
	{
	    OPEN = 0x10,
	    SAVE,
	    CANCEL,
	    CLOSE = 0x1F,
	}

	public enum ME_OFFSET : int
	{
	    INIT_STRUCT_OFFSET = 12,
	}

	public enum ME_SinglePageCMD : int
	{
	    OPEN = 0x10,
	    SAVE,
	    CANCEL,
	    CLOSE = 0x1F,
	}
}
