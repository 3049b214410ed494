/*
 * Mix-attach light settings. MA_INDEX gives packet offsets, with two-byte speeds at 3 and 5, and
 * MA_MODE_CMD selects ripple or laser.
 */
namespace RenraDex.Keyboard.GAS68
{
	public enum MA_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		MODE = 2,
		SPEED1 = 3,
		SPEED2 = 5,
		IS_CUSTOM_RGB = 7,
		R = 8,
		G = 9,
		B = 10,
	}

	public enum MA_LaserPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MA_MODE_CMD
	{
		RIPPLE = 1,
		LASER = 2,
	}

	public enum MA_RipplePageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MixAttachPageCmd
	{
		OPEN = 16,
		MA_RIPPLE = 17,
		MA_LASER = 18,
		SUB_CLOSE = 29,
		SUB_CLOSE_OVER = 30,
		CLOSE = 31,
	}
}
