/*
 * Byte offsets, mode numbers, page codes and settings structs for MB on this model. MB_INDEX says
 * where each field sits in a packet, and MB_MODE_CMD picks the mode. Each mode has a page enum
 * bracketed by OPEN 0x10 and CLOSE 0x1F. Each struct holds one mode's settings, and MixButtom
 * gathers them into one block.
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
	public struct MB_Breath
	{
	    public byte isCustomRGB;
	    public byte r;
	    public byte g;
	    public byte b;
	    public ushort speed1;
	}

	public enum MB_BreathPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	/// <summary>
	/// Unlike BraveRel Max, bytes 1 and 6 carry buttomMode and spec_count, where that model has
	/// fre_num and a filler byte.
	/// </summary>
	public struct MB_Eq
	{
	    public byte mode;
	    public byte buttomMode;
	    public ushort stream_speed;
	    public ushort spec_speed;
	    public byte spec_count;
	    public sbyte main_gain;
	    public sbyte spec_gain1;
	    public sbyte spec_gain2;
	    public sbyte spec_gain3;
	    public sbyte spec_gain4;
	    public sbyte spec_gain5;
	    public sbyte spec_gain6;
	}

	/// <summary>
	/// SET_RECORD_DEVICE (0x1) and TEST_ADD (0xE0) lie outside the 0x10..0x1F span of OPEN and
	/// CLOSE.
	/// </summary>
	public enum MB_EqPageCmd : int
	{
	    OPEN = 0x10,
	    SET_RECORD_DEVICE = 0x1,
	    EQ_EXT_RESET = 0x1E,
	    CLOSE = 0x1F,
	    TEST_ADD = 0xE0,
	}

	public enum MB_GradientPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	/// <summary>
	/// The EQ names reuse bytes 7 to 10: EQ_MODE at 7, EQ_BUTTOM_MODE at 8, EQ_MAIN_GAIN at 9 and
	/// EQ_SPEC_GAIN at 10, the same bytes as the custom flag and R, G, B. Because of the duplicate
	/// values, Enum.ToString on 7 to 10 can return either name.
	/// </summary>
	public enum MB_INDEX : int
	{
	    PACK_HEAD = 0,
	    MASTER,
	    MODE,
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

	public struct MB_Light
	{
	    public ushort speed1;
	    public ushort speed2;
	}

	/// <summary>
	/// Modes run 1 to 9 without gaps, including ROLL (7) and WIND (9).
	/// </summary>
	public enum MB_MODE_CMD : int
	{
	    EQ = 0x01,
	    NORMALLY = 0x02,
	    BREATH = 0x03,
	    GRADIENT = 0x04,
	    STREAM = 0x05,
	    STAR = 0x06,
	    ROLL = 0x07,
	    RIPPLE = 0x08,
	    WIND = 0x09,
	}

	public struct MB_Normally
	{
	    public byte isCustomRGB;
	    public byte r;
	    public byte g;
	    public byte b;
	}

	public enum MB_NormallyPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	public enum MB_RipplePageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	public enum MB_RollPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	public enum MB_StarPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	public enum MB_StreamPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	public enum MB_WindPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}
}
