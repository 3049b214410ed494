/*
 * Offsets, mode numbers and page codes for MA. RIPPLE (1) and LASER (2) each get an OPEN/CLOSE
 * page enum, and SPEED1 and SPEED2 sit two bytes apart.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;
using RenraDex.Keyboard.Mon65;

namespace RenraDex.Keyboard.Mon65
{
	public enum MA_INDEX : int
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
	}

	public enum MA_LaserPageCmd : int
	{
		OPEN = 0x10,
		CLOSE = 0x1F,
	}

	public enum MA_MODE_CMD : int
	{
		RIPPLE = 0x01,
		LASER = 0x02,
	}

	public enum MA_RipplePageCmd : int
	{
		OPEN = 0x10,
		CLOSE = 0x1F,
	}
}
