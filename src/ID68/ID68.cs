/*
 * Defines the constants and layouts for keyboard lighting and key-programming packets. The *_INDEX
 * enums give byte offsets inside a packet, the *_MODE_CMD enums number the effects, the *PageCmd
 * enums give page commands, and the structs hold the matching settings. Each packet puts PACK_HEAD
 * at byte 0 and MASTER at byte 1. The gap between two offsets is the width of a field, so SPEED1 =
 * 4 and SPEED2 = 6 each span two bytes. Most page enums use OPEN = 16 and CLOSE = 31, with
 * sub-page codes between them.
 */
namespace RenraDex.Keyboard.ID68
{
	public enum MB_FpsPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MB_GradientPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MB_HelixPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	/// <summary>
	/// Byte layout: MODE 2, DIR 3, SPEED1 4–5, SPEED2 6–7. The EQ_ names reuse offsets 8–11, which
	/// IS_CUSTOM_RGB, R, G and B also name, so EQ settings and colour settings occupy the same
	/// bytes. Because values are duplicated, Enum.ToString on 8 may return either name.
	/// </summary>
	public enum MB_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		MODE = 2,
		DIR = 3,
		SPEED1 = 4,
		SPEED2 = 6,
		IS_CUSTOM_RGB = 8,
		R = 9,
		G = 10,
		B = 11,
		EQ_MODE = 8,
		EQ_BUTTOM_MODE = 9,
		EQ_MAIN_GAIN = 10,
		EQ_SPEC_GAIN = 11,
	}

	public enum MB_LadderPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	/// <summary>
	/// The struct stores r, g, b before the speeds, but MB_INDEX puts the speeds (4, 6) before the
	/// colour (9–11). The struct has no isCustomRGB, although MB_INDEX names byte 8 for it, so the
	/// struct and the packet don't line up byte for byte.
	/// </summary>
	public struct MB_Light
	{
		public byte dir;
		public byte r;
		public byte g;
		public byte b;
		public ushort speed1;
		public ushort speed2;
	}

	public enum MB_LovePageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	/// <summary>
	/// NONE = 0 through HELIX = 23 are numbered implicitly, so inserting a member shifts every
	/// later number. DARK is pinned at 0xFE, outside that sequence.
	/// </summary>
	public enum MB_MODE_CMD
	{
		NONE,
		EQ,
		NORMALLY,
		BREATH,
		GRADIENT,
		STREAM,
		STAR,
		ROLL,
		RIPPLE,
		WIND,
		WAVE,
		LADDER,
		RAIN,
		ASSOCIATE,
		CROSS,
		BUMP,
		WV,
		ROTATION,
		BLINK,
		DONUT,
		LOVE,
		MOBA,
		FPS,
		HELIX,
		DARK = 0xFE,
	}

	public enum MB_MobaPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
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

	public enum MB_RainPageCmd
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

	public enum MB_RotationPageCmd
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

	public enum MB_WavePageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MB_WindPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MB_WvPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_ApmGradientPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_ApmReptilePageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_ApmStreamPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_BlinkPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_BreathPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_BumpPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_GradientPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_HorsePageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	/// <summary>
	/// MODE is at byte 3 and byte 2 has no name. Unlike MB_INDEX there is no DIR byte, and the
	/// speeds take bytes 4–5 and 6–7.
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

	public enum MC_LazerPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	/// <summary>
	/// Holds the same content as MC_INDEX but in a different order: colour comes first in the
	/// struct, speeds come first in the packet.
	/// </summary>
	public struct MC_Light
	{
		public byte isCustomRGB;
		public byte r;
		public byte g;
		public byte b;
		public ushort speed1;
		public ushort speed2;
	}

	/// <summary>
	/// The values start at 1, so default(MC_MODE_CMD) is 0, which matches no member.
	/// </summary>
	public enum MC_MODE_CMD
	{
		APM_GRADIENT = 1,
		APM_STREAM,
		BREATH,
		GRADIENT,
		STREAM,
		STAR,
		NORMALLY,
		BLINK,
		APM_REPTILE,
		TIMER,
		BUMP,
		LAZER,
		HORSE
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

	public enum MC_TimerPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum ME_CustomPageCMD
	{
		OPEN = 16,
		SAVE = 17,
		RECORD = 18,
		COMPLETE = 19,
		MOUSE_HOOK_PAUSE = 20,
		MOUSE_HOOK_RESUME = 21,
		APPLY_DELAY = 22,
		CANCEL_DELAY = 23,
		CLOSE = 31,
	}

	/// <summary>
	/// The fields byte, byte, ushort and uint are naturally aligned. That gives 8 bytes of data
	/// plus 16 reserved bytes, 24 in all.
	/// </summary>
	public struct ME_CustomStruct
	{
		public byte isMulti;
		public byte isRoll;
		public ushort step;
		public uint rollDelay;
		private uint reserved0;
		private uint reserved1;
		private uint reserved2;
		private uint reserved3;
	}

	/// <summary>
	/// Lays out an ME_KeyStruct without its nullA and nullB bytes: IS_LOCK 7, MODE 8, IS_CUSTOM_RGB
	/// 9, LED_R to LED_B 10–12. From the custom part it carries IS_ROLL 13, then a four-byte
	/// ROLL_DELAY at 14–17 (rollDelay is a uint), then STEP at 18. isMulti has no offset, and
	/// ME_ALL_STEP spans bytes 3–4, the width of MixEnterStruct.allStep.
	/// </summary>
	public enum ME_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		ME_CMD = 2,
		ME_ALL_STEP = 3,
		KEY_COL = 5,
		KEY_ROW = 6,
		IS_LOCK = 7,
		MODE = 8,
		IS_CUSTOM_RGB = 9,
		LED_R = 10,
		LED_G = 11,
		LED_B = 12,
		IS_ROLL = 13,
		ROLL_DELAY = 14,
		STEP = 18,
	}

	/// <summary>
	/// Eight single bytes followed by the 24-byte ME_CustomStruct make 32 bytes per key.
	/// </summary>
	public struct ME_KeyStruct
	{
		public byte locked;
		public byte mode;
		public byte nullA;
		public byte nullB;
		public byte isCustomRGB;
		public byte r;
		public byte g;
		public byte b;
		public ME_CustomStruct custom;
	}

	/// <summary>
	/// ME_MODE and ME_MODE_CMD have the same names and the same values 1–5.
	/// </summary>
	public enum ME_MODE
	{
		SINGLE = 1,
		AREA,
		LAZER,
		RIPPLE,
		CUSTOM,
	}

	public enum ME_MODE_CMD
	{
		SINGLE = 1,
		AREA,
		LAZER,
		RIPPLE,
		CUSTOM,
	}

	public enum ME_NormalPageCMD
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31,
	}

	/// <summary>
	/// 12 equals the size of the MixEnterStruct header before key: crc_value 4 + allStep 2 + six
	/// single bytes.
	/// </summary>
	public enum ME_OFFSET
	{
		INIT_STRUCT_OFFSET = 12,
	}

	public enum ME_SinglePageCMD
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31,
	}

	/// <summary>
	/// Follows the same set/reset/start/get pattern as PROG_CMD but shifted up by two, because
	/// SINGLE through ARROW occupy 1–4 (ALL_SET is 5 here, PROG_ALL_SET is 3).
	/// </summary>
	public enum MT_CMD
	{
		SINGLE = 1,
		ROW = 2,
		WASD = 3,
		ARROW = 4,
		ALL_SET = 5,
		ALL_RESET = 6,
		ALL_DATA_START = 7,
		ALL_DATA_GET = 8,
	}

	/// <summary>
	/// One LED is laid out as CMD_TYPE, COL, ROW, ACTIVE, MODE, then A, R, G, B at 7–10, the same
	/// order as MT_Light's fields.
	/// </summary>
	public enum MT_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		CMD_TYPE = 2,
		COL = 3,
		ROW = 4,
		ACTIVE = 5,
		MODE = 6,
		A = 7,
		R = 8,
		G = 9,
		B = 10,
	}

	/// <summary>
	/// [Serializable] lets serializers that require the attribute accept MT_Led and MT_Light.
	/// </summary>
	[System.Serializable]
	public struct MT_Led
	{
		public byte actived;
		public byte mode;
		public MT_Light normally;
		public MT_Light breath;
	}

	[System.Serializable]
	public struct MT_Light
	{
		public byte a;
		public byte r;
		public byte g;
		public byte b;
	}

	public enum MT_MODE_CMD
	{
		NORMALLY = 1,
		BREATH,
		GRADIENT,
	}

	public enum MT_NormallyPageCMD
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31,
	}

	public struct MediaKeyStruct
	{
		public byte index;
		public byte data;
	}

	public enum MediaModePageCmd
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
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

	/// <summary>
	/// The fields eq through helix follow MB_MODE_CMD 1–23, and NONE and DARK have no field. The
	/// field types differ by effect (gradient, star and wind use MB_Light), so each effect is read
	/// through its own type.
	/// </summary>
	public struct MixButtom
	{
		public byte mode;
		public byte nullA;
		public MB_Eq eq;
		public MB_Normally normally;
		public MB_Breath breath;
		public MB_Light gradient;
		public MB_Breath stream;
		public MB_Light star;
		public MB_Breath roll;
		public MB_Breath ripple;
		public MB_Light wind;
		public MB_Breath wave;
		public MB_Breath ladder;
		public MB_Breath rain;
		public MB_Associate associate;
		public MB_Breath cross;
		public MB_Breath bump;
		public MB_Breath wv;
		public MB_Breath rotation;
		public MB_Breath blink;
		public MB_Breath donut;
		public MB_Breath love;
		public MB_Breath moba;
		public MB_Breath fps;
		public MB_Breath helix;
	}

	/// <summary>
	/// The first six sub-pages (EQ, BREATH, STREAM, STAR, NORMALLY, GRADIENT) are not in
	/// MB_MODE_CMD order, so code = mode + 16 holds only from MB_ROLL (7 + 16 = 23) to MB_HELIX (23
	/// + 16 = 39). The sub-pages reach 39, and MB_BUMP is 31, so the close codes here are 237–239
	/// instead of 29–31.
	/// </summary>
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
		MB_WAVE = 26,
		MB_LADDER = 27,
		MB_RAIN = 28,
		MB_ASSOCIATE = 29,
		MB_CROSS = 30,
		MB_BUMP = 31,
		MB_WV = 32,
		MB_ROTATION = 33,
		MB_BLINK = 34,
		MB_DONUT = 35,
		MB_LOVE = 36,
		MB_MOBA = 37,
		MB_FPS = 38,
		MB_HELIX = 39,
		SUB_CLOSE = 237,
		SUB_CLOSE_OVER = 238,
		CLOSE = 239,
	}

	/// <summary>
	/// The fields are in a third order, starting with breath and ending with horse, which matches
	/// neither MC_MODE_CMD nor MixCirclePageCmd.
	/// </summary>
	public struct MixCircle
	{
		public byte mode;
		public byte nullA;
		public MC_Light breath;
		public MC_Light gradient;
		public MC_Light stream;
		public MC_Light star;
		public MC_Light apmGradient;
		public MC_Light apmStream;
		public MC_Light normally;
		public MC_Light blink;
		public MC_Light apm_reptile;
		public MC_Light timer;
		public MC_Light bump;
		public MC_Light lazer;
		public MC_Light horse;
	}

	/// <summary>
	/// code = mode + 16 holds only from MC_NORMALLY (7 + 16 = 23) to MC_HORSE (13 + 16 = 29), and
	/// the first five codes have their own order. MC_HORSE takes 29, and the close codes are
	/// 253–255.
	/// </summary>
	public enum MixCirclePageCmd
	{
		OPEN = 16,
		MC_APM_STREAM = 17,
		MC_STREAM = 18,
		MC_APM_GRADIENT = 19,
		MC_BREATH = 20,
		MC_GRADIENT = 21,
		MC_STAR = 22,
		MC_NORMALLY = 23,
		MC_BLINK = 24,
		MC_APM_REPTILE = 25,
		MC_TIMER = 26,
		MC_BUMP = 27,
		MC_LAZER = 28,
		MC_HORSE = 29,
		SUB_CLOSE = 253,
		SUB_CLOSE_OVER = 254,
		CLOSE = 255,
	}

	public enum MixEnterPageCmd
	{
		OPEN = 16,
		SINGLE = 17,
		AREA = 18,
		LAZER = 19,
		RIPPLE = 20,
		PROG = 21,
		IMPORT = 24,
		EXPORT = 25,
		RESET = 26,
		LOCK = 27,
		SELECTOR_RETURN = 28,
		SUB_CLOSE = 29,
		SUB_CLOSE_OVER = 30,
		CLOSE = 31,
	}

	/// <summary>
	/// key is a 2D array and so a reference: copying a MixEnterStruct shares one array, and a
	/// default struct has key null until it is allocated.
	/// </summary>
	public struct MixEnterStruct
	{
		public uint crc_value;
		public ushort allStep;
		public byte entireMode;
		public byte entireCustomRGB;
		public byte entireR;
		public byte entireG;
		public byte entireB;
		private byte reserved;
		public ME_KeyStruct[,] key;
	}

	/// <summary>
	/// led behaves the same way: it is null in a default MixTop, and copies of the struct share one
	/// array.
	/// </summary>
	public struct MixTop
	{
		public MT_Led[,] led;
	}

	public enum MixTopPageCmd
	{
		OPEN = 16,
		NORMALLY = 17,
		BREATH = 18,
		GRADIENT = 19,
		IMPORT = 24,
		EXPORT = 25,
		RESET = 27,
		SELECTOR_RETURN = 28,
		SUB_CLOSE = 29,
		SUB_CLOSE_OVER = 30,
		CLOSE = 31,
	}

	public enum ModModePageCmd
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31,
	}

	/// <summary>
	/// Four bytes, two ushort mouse coordinates, two bytes and a ushort interval make 12 bytes with
	/// no padding. KEY_PROG_INDEX bytes 6–17 carry these fields in this order.
	/// </summary>
	public struct ModeKeyStruct
	{
		public byte type;
		public byte keyRow;
		public byte keyCol;
		public byte mouseButton;
		public ushort mouseX;
		public ushort mouseY;
		public byte mouseWheel;
		public byte mode;
		public ushort interval;
	}

	/// <summary>
	/// FACTORY_RESET 204 (0xCC) and IAP_MODE 221 (0xDD) have the same values as the MASTER_CMD
	/// members of those names. NULL = 0 is the enum's default value.
	/// </summary>
	public enum NaviPageCMD
	{
		NULL = 0,
		OPEN = 16,
		KEY_PROG = 17,
		MIX_BUTTOM = 18,
		MIX_ATTACH = 19,
		MIX_TOP = 20,
		MIX_ENTER = 21,
		MIX_CIRCLE = 22,
		COMBO_KEY_PROG = 23,
		SUB_CLOSE = 29,
		SUB_CLOSE_OVER = 30,
		CLOSE = 31,
		SETTING = 170,
		FACTORY_RESET = 204,
		IAP_MODE = 221,
		LANGUAGE = 253,
		ABOUT = 254,
		TEST = 255,
	}

	public enum PROG_CMD
	{
		PROG_SINGE_SET = 1,
		PROG_SINGE_RESET = 2,
		PROG_ALL_SET = 3,
		PROG_ALL_RESET = 4,
		PROG_ALL_DATA_START = 5,
		PROG_ALL_DATA_GET = 6,
	}

	/// <summary>
	/// 8 bytes of fields plus 24 reserved bytes make 32 in all. The prog offsets in KEY_PROG_INDEX
	/// (KEY_STEP 6–7, KEY_IS_ROLL 8, byte 9, KEY_ROLL_DELAY 10–11) follow its first fields.
	/// </summary>
	public struct ProgKeyStruct
	{
		public ushort step;
		public byte isRoll;
		public byte isComboMode;
		public ushort rollDelay;
		public byte nullB;
		public byte nullC;
		private uint reserved0;
		private uint reserved1;
		private uint reserved2;
		private uint reserved3;
		private uint reserved4;
		private uint reserved5;
	}

	public enum ProgModePageCmd
	{
		OPEN = 16,
		SAVE = 17,
		RECORD = 18,
		COMPLETE = 19,
		APPLY_DELAY = 22,
		CANCEL_DELAY = 23,
		CLOSE = 31,
	}

	/// <summary>
	/// Header layout: ALL_PACK_CNT 3–4, CUR_PACK_NUM 5–6, LAST_PACK_STEP 7, the key at 8–9,
	/// ALL_STEP 10–11, and a four-byte STEP_INTERVAL at 12–15. One step then starts at 16.
	/// STEP_MOUSE shares offset 17 with STEP_COL, so bytes 17–18 hold either a key position or
	/// mouse data.
	/// </summary>
	public enum SEQ_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		SEQ_CMD = 2,
		ALL_PACK_CNT = 3,
		CUR_PACK_NUM = 5,
		LAST_PACK_STEP = 7,
		KEY_COL = 8,
		KEY_ROW = 9,
		ALL_STEP = 10,
		STEP_INTERVAL = 12,
		STEP_TYPE = 16,
		STEP_COL = 17,
		STEP_ROW = 18,
		STEP_MOUSE = 17,
		STEP_STATUS = 19,
	}

	/// <summary>
	/// DC, DC_PLUS and PWM sit above CLOSE, at 33–35.
	/// </summary>
	public enum SettingPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
		DC = 33,
		DC_PLUS = 34,
		PWM = 35,
	}

	/// <summary>
	/// 0x0f (B000 1111): usb
	/// 0x00 (B000 0000): BLE default pairing connect
	/// 0x01 (B000 0001): BLE switch pairing connect
	/// </summary>
	public enum conn_mode_t
	{
		/// <summary>
		/// The two BLE values differ only in bit 0, and USB sets the low four bits.
		/// </summary>
		USB_MODE		= 0x0f,
		BLE_MODE1		= 0x00,
		BLE_MODE2		= 0x01,
	}

	public struct layer_key_t
	{
		public byte is_actived;
		public byte row;
		public byte col;
		public byte is_up_trig;
	}

	/// <summary>
	/// 设备电源管理模式
	/// 0xF0 (B1111 0000): 设备返回的默认状态，表示设备还未指定电源管理模式，<see cref="power_mode_t.POWER_INVALID"/>
	/// ===========|=======MODE============
	/// 0x00 (B0000 0000): Active模式，高功耗模式，<see cref="power_mode_t.HIGH_POWER_MODE"/>
	/// 0x10 (B0001 0000): Sniff模式，低功耗模式，<see cref="power_mode_t.LOW_POWER_MODE"/>
	/// </summary>
	public enum power_mode_t
	{
		/// <summary>
		/// POWER_MODE_BIT equals LOW_POWER_MODE, so masking with it tells 0x10 from 0x00. 0xF0 also
		/// has that bit set, so a mask test alone reads POWER_INVALID as low power, while comparing
		/// with 0xF0 first separates the two.
		/// </summary>
		POWER_INVALID = 0xF0,
		HIGH_POWER_MODE = 0x00,
		LOW_POWER_MODE =  0x10,
		POWER_MODE_BIT =  0x10,
	}
}
