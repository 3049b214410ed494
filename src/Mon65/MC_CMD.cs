/*
 * Page codes, offsets, mode numbers and settings structs for MC on this model. Each of the ten
 * MC_MODE_CMD modes, from EQ (1) to APM_REPTILE (10), has its own page enum bracketed by OPEN 0x10
 * and CLOSE 0x1F. MixCircle gathers the settings structs into one block.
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
	public enum MC_ApmGradientPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	public enum MC_ApmReptilePageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	public enum MC_ApmStreamPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	public enum MC_BlinkPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	/// <summary>
	/// Custom flag, RGB and one speed. MixCircle also uses this layout for blink and apm_reptile.
	/// </summary>
	public struct MC_Breath
	{
	    public byte isCustomRGB;
	    public byte r;
	    public byte g;
	    public byte b;
	    public ushort speed1;
	}

	public enum MC_BreathPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	/// <summary>
	/// Same values as MB_EqPageCmd, including SET_RECORD_DEVICE (0x1) and TEST_ADD (0xE0) outside
	/// the OPEN..CLOSE span.
	/// </summary>
	public enum MC_EqPageCmd : int
	{
	    OPEN = 0x10,
	    SET_RECORD_DEVICE = 0x1,
	    EQ_EXT_RESET = 0x1E,
	    CLOSE = 0x1F,
	    TEST_ADD = 0xE0,
	}

	public enum MC_GradientPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	/// <summary>
	/// Unlike BraveRel Max, MODE here is at 2, in line with MB.
	/// </summary>
	public enum MC_INDEX : int
	{
		/// <summary>
		/// As in MB_INDEX, EQ_MODE to EQ_SPEC_GAIN (7 to 10) share bytes with the custom flag and
		/// R, G, B, so those four bytes mean different fields per mode.
		/// </summary>
		PACK_HEAD = 0,
		MASTER,
		MODE = 2,
		SPEED1,
		SPEED2 = 5,
		IS_CUSTOM_RGB = 7,
		R,
		G,
		B,
		//eq
		EQ_MODE = IS_CUSTOM_RGB,
		EQ_BUTTOM_MODE,
		EQ_MAIN_GAIN,
		EQ_SPEC_GAIN,

	}

	public struct MC_Light
	{
	    public ushort speed1;
	    public ushort speed2;
	}

	/// <summary>
	/// This numbering is shifted from the BraveRel Max MC_MODE_CMD by the EQ mode at 1.
	/// </summary>
	public enum MC_MODE_CMD : int
	{
	    EQ = 0x01,
	    APM_GRADIENT = 0x02,
	    APM_STREAM = 0x03,
	    BREATH = 0x04,
	    GRADIENT = 0x05,
	    STREAM = 0x06,
	    STAR = 0x07,
	    NORMALLY = 0x08,
	    BLINK = 0x09,
	    APM_REPTILE = 0x0A,
	}

	public struct MC_Normally
	{
	    public byte isCustomRGB;
	    public byte r;
	    public byte g;
	    public byte b;
	}

	public enum MC_NormallyPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	public enum MC_StarPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	public enum MC_StreamPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}
}
