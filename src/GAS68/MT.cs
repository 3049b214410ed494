/*
 * Per-key light settings. MT_INDEX gives offsets for key position, region, active flag, mode and
 * colour, and MT_Led keeps an active flag, a mode and separate RGB values for the normal and
 * breath effects.
 */
namespace RenraDex.Keyboard.GAS68
{
	public enum MT_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		COL = 2,
		ROW = 3,
		REGION = 4,
		ACTIVE = 5,
		MODE = 6,
		R = 7,
		G = 8,
		B = 9,
	}

	public struct MT_Led
	{
		public byte actived;
		public byte mode;
		public MT_Light normally;
		public MT_Light breath;
	}

	public struct MT_Light
	{
		public byte r;
		public byte g;
		public byte b;
	}

	public enum MT_MODE_CMD
	{
		NORMALLY = 1,
		BREATH = 2,
		GRADIENT = 3,
	}

	public enum MT_NormallyPageCMD
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31,
	}
}
