/*
 * Settings for the circle light layer. MixCircle keeps a mode byte and one sub-struct per effect,
 * MC_MODE_CMD numbers nine effects, MC_INDEX gives packet offsets, and each effect page has its
 * own command enum.
 */
namespace RenraDex.Keyboard.GAS68
{
	public enum MC_BlinkPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public struct MC_Breath
	{
		public byte isCustomRGB;
		public byte r;
		public byte g;
		public byte b;
		public ushort speed1;
	}

	public enum MC_BreathPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_GradientPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	/// <summary>
	/// MODE starts at 3, one byte later than in MB_INDEX and MA_INDEX, which leaves offset 2
	/// unnamed. Each later offset moves up by one as well.
	/// </summary>
	public enum MC_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		MODE = 3,
		SPEED1 = 4,
		SPEED2 = 6,
		IS_CUSTOM_RGB = 8,
		R = 9,
		G = 10,
		B = 11,
	}

	public struct MC_Light
	{
		public ushort speed1;
		public ushort speed2;
	}

	public enum MC_MODE_CMD
	{
		APM_GRADIENT = 1,
		APM_STREAM = 2,
		BREATH = 3,
		GRADIENT = 4,
		STREAM = 5,
		STAR = 6,
		NORMALLY = 7,
		BLINK = 8,
		APM_REPTILE = 9,
	}

	public struct MC_Normally
	{
		public byte isCustomRGB;
		public byte r;
		public byte g;
		public byte b;
	}

	public enum MC_NormallyPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_StarPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_StreamPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	/// <summary>
	/// blink and apm_reptile reuse MC_Breath, so they carry a colour flag, RGB and one speed, just
	/// like breath.
	/// </summary>
	public struct MixCircle
	{
		public byte mode;
		public byte nullA;
		public MC_Breath breath;
		public MC_Light gradient;
		public MC_Light stream;
		public MC_Light star;
		public MC_Light apmGradient;
		public MC_Light apmStream;
		public MC_Normally normally;
		public MC_Breath blink;
		public MC_Breath apm_reptile;
	}
}
