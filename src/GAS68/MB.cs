/*
 * Settings for the bottom light layer. MixButtom keeps a mode byte and one sub-struct per effect,
 * MB_MODE_CMD numbers the nine effects, MB_INDEX gives packet offsets, and each effect page has
 * its own command enum.
 */
namespace RenraDex.Keyboard.GAS68
{
	public struct MB_Breath
	{
		public byte isCustomRGB;
		public byte r;
		public byte g;
		public byte b;
		public ushort speed1;
	}

	public enum MB_BreathPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public struct MB_Eq
	{
		public byte mode;
		public byte buttomMode;
		public ushort stream_speed;
		public ushort spec_speed;
		public byte spec_count;
		/// <summary>
		/// The gains are signed bytes, so each runs from -128 to 127, unlike the unsigned fields
		/// around them.
		/// </summary>
		public sbyte main_gain;
		public sbyte spec_gain1;
		public sbyte spec_gain2;
		public sbyte spec_gain3;
		public sbyte spec_gain4;
		public sbyte spec_gain5;
		public sbyte spec_gain6;
	}

	public enum MB_EqPageCmd
	{
		OPEN = 16,
		/// <summary>
		/// SET_RECORD_DEVICE at 1 and TEST_ADD at 224 lie outside the 16 to 31 span bounded by OPEN
		/// and CLOSE.
		/// </summary>
		SET_RECORD_DEVICE = 1,
		EQ_EXT_RESET = 30,
		CLOSE = 31,
		TEST_ADD = 224,
	}

	public enum MB_GradientPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MB_INDEX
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
		/// <summary>
		/// The EQ offsets 7 to 10 repeat those of IS_CUSTOM_RGB, R, G and B, so both sets name the
		/// same packet bytes.
		/// </summary>
		EQ_MODE = 7,
		EQ_BUTTOM_MODE = 8,
		EQ_MAIN_GAIN = 9,
		EQ_SPEC_GAIN = 10,
	}

	public struct MB_Light
	{
		public ushort speed1;
		public ushort speed2;
	}

	public enum MB_MODE_CMD
	{
		EQ = 1,
		NORMALLY = 2,
		BREATH = 3,
		GRADIENT = 4,
		STREAM = 5,
		STAR = 6,
		ROLL = 7,
		RIPPLE = 8,
		WIND = 9,
	}

	public struct MB_Normally
	{
		public byte isCustomRGB;
		public byte r;
		public byte g;
		public byte b;
	}

	public enum MB_NormallyPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MB_RipplePageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MB_RollPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MB_StarPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MB_StreamPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MB_WindPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	/// <summary>
	/// Each of the nine MB_MODE_CMD effects, from EQ to WIND, has a field of its own here, so the
	/// settings for all effects are kept at the same time.
	/// </summary>
	public struct MixButtom
	{
		public byte mode;
		public byte nullA;
		public MB_Eq eq;
		public MB_Normally normally;
		public MB_Breath breath;
		public MB_Light gradient;
		public MB_Light stream;
		public MB_Light star;
		public MB_Light roll;
		public MB_Light ripple;
		public MB_Light wind;
	}

	public enum MixButtomPageCmd
	{
		OPEN = 16,
		MB_EQ = 17,
		MB_BREATH = 18,
		MB_STREAM = 19,
		MB_STAR = 20,
		MB_NORMALLY = 21,
		MB_GRADIENT = 22,
		MB_ROLL = 23,
		MB_RIPPLE = 24,
		MB_WIND = 25,
		SUB_CLOSE = 29,
		SUB_CLOSE_OVER = 30,
		CLOSE = 31,
		DC = 33,
		DC_PLUS = 34,
		PWM = 35,
	}
}
