/*
 * Declares the BraveRel Max wire vocabulary as plain enums and structs, with no logic or state:
 * master command codes, byte offsets into packets, lighting-mode numbers, page command codes and
 * the structs that hold each zone's settings. The *_INDEX enums count from the pack head at 0 and
 * the master command at 1. Where a ushort field sits, the next index skips a byte. Most page enums
 * share OPEN 0x10 and CLOSE 0x1F. Their sub-page codes count upward from 0x11, and the closing
 * codes take 0x1D to 0x1F.
 */
using Microsoft.Win32;
using System.IO.Ports;
using System.Management;
using System.Windows;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows.Threading;
using System.Security.Cryptography;

namespace RenraDex.Keyboard.BraveRel_Max
{
	#region DATA_DEF

	/// <summary>
	/// Command codes for the BraveRel Max protocol. The values are not in declaration order, and
	/// the 0xC1..0xC5 codes sit apart from the 0x00..0x0F range, so group and order here mean
	/// nothing on the wire.
	/// </summary>
	public enum MASTER_CMD : int
	{
		KEY_M1_CRC = 0xC1,
		KEY_M2_CRC = 0xC2,
		ME_CRC = 0xC5,

		DRIVER_INIT = 0x00,
		SLAVE_INIT = 0x01,
		G24_ID = 0x0F,
		DEV = 0x02,
		KEY_LAYER = 0x0C,
		KEY = 0x03,
		KEY_SEQ = 0x04,
		MB = 0x05,
		MB_EQ = 0x06,
		MA = 0x07,
		MT = 0x08,
		ME = 0x09,
		ME_SEQ = 0x0A,
		MC = 0x0B,
		INDICATOR = 0x0D,
		ME_HOOK = 0x0E,

		BAT = 0xB1,
		HOOK_OP = 0xE1,
		HOOK_ED = 0xE2,
		DRIVER_OP = 0xF1,
		DRIVER_ED = 0xF2,
		FN_OP = 0xF3,
		FN_ED = 0xF4,
		PLAY_NEXT = 0xF5,
		PLAY_PREVIOUS = 0xF6,
		PLAY_PAUSE = 0xF7,
		/// <summary>
		/// FACTORY_RESET and IAP_MODE carry the same numbers, 0xCC and 0xDD, as the matching
		/// NaviPageCMD members.
		/// </summary>
		FACTORY_RESET = 0xCC,
		IAP_MODE = 0xDD,
	}

	/// <summary>
	/// SPEED1 at 3 and SPEED2 at 5 leave two bytes each, the width of a ushort speed. The custom
	/// flag at 7 is followed by R, G and B at 8, 9 and 10.
	/// </summary>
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

	public enum MA_MODE_CMD : int
	{
	    RIPPLE = 1,
	    LASER,
	}

	/// <summary>
	/// Custom-color flag, RGB and one speed; MC_Breath and ME_Breath have the same field layout.
	/// </summary>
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

	public struct MB_Eq
	{
	    public byte mode;
	    public byte fre_num;
	    public ushort stream_speed;
	    public ushort spec_speed;
	    public byte nullA;
	    public sbyte main_gain;
	    public sbyte spec_gain1;
	    public sbyte spec_gain2;
	    public sbyte spec_gain3;
	    public sbyte spec_gain4;
	    public sbyte spec_gain5;
	    public sbyte spec_gain6;
	}

	/// <summary>
	/// SET_RECORD_DEVICE (0x1) and TEST_ADD (0xE0) fall outside the 0x10..0x1F span of OPEN and
	/// CLOSE, so a range test on that span misses them.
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
	/// Bytes 7 to 10 are shared. IS_CUSTOM_RGB and INDICATOR_NUM are both 7, with R, G, B at 8 to
	/// 10, while the EQ names take the same 7 to 10. Because of the duplicate values, Enum.ToString
	/// on 7 can return any of the three names.
	/// </summary>
	public enum MB_INDEX : int
	{
		PACK_HEAD = 0,
		MASTER,
		MODE,
		SPEED1,
		SPEED2 = 5,
		IS_CUSTOM_RGB = 7,
		INDICATOR_NUM = 7,
		R,
		G,
		B,
		//eq
		EQ_MODE = IS_CUSTOM_RGB,
		EQ_FRE_NUM,
		EQ_MAIN_GAIN,
		EQ_SPEC_GAIN,
	}

	public struct MB_INDICATOR
	{
	    public MB_Normally num;
	    public MB_Normally caps;
	    public MB_Normally slk;
	}

	public struct MB_Light
	{
	    public ushort speed1;
	    public ushort speed2;
	}

	public enum MB_MODE_CMD : int
	{
	    EQ = 0x01,
	    NORMALLY = 0x02,
	    BREATH = 0x03,
	    GRADIENT = 0x04,
	    STREAM = 0x05,
	    STAR = 0x06,
	    RIPPLE = 0x08,
	    APM_GRADIENT = 0x0A,
	    APM_HIT = 0x0B,
	    INDICATOR = 0xF0,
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

	public enum MC_ApmGradientPageCmd : int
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

	public enum MC_GradientPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	/// <summary>
	/// MODE sits at 3, not 2, so every field from MODE on is one byte later than in MB_INDEX:
	/// SPEED1 at 4, SPEED2 at 6, custom flag at 8, and R, G, B at 9, 10, 11.
	/// </summary>
	public enum MC_INDEX : int
	{
	    PACK_HEAD = 0,
	    MASTER,
	    MODE = 3,
	    SPEED1,
	    SPEED2 = 6,
	    IS_CUSTOM_RGB = 8,
	    R,
	    G,
	    B,
	}

	public struct MC_Light
	{
	    public ushort speed1;
	    public ushort speed2;
	}

	public enum MC_MODE_CMD : int
	{
	    APM_GRADIENT = 0x01,
	    APM_STREAM,
	    BREATH,
	    GRADIENT,
	    STREAM,
	    STAR,
	    NORMALLY,
	    BLINK,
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

	public struct ME_Breath
	{
	    public byte isCustomRGB;
	    public byte r;
	    public byte g;
	    public byte b;
	    public ushort speed1;
	}

	public enum ME_BreathPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}

	/// <summary>
	/// HOOK_KB starts at 2 and HOOK_MOUSE is HOOK_KB + 15 = 17, which leaves bytes 2 to 16 for the
	/// keyboard hook data.
	/// </summary>
	public enum ME_HOOK_INDEX : int
	{
	    PACK_HEAD = 0,
	    MASTER_CMD,
	    HOOK_KB,
	    HOOK_MOUSE = HOOK_KB + 15,
	}

	public enum ME_INDEX : int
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
	    public ME_CustomStruct custom;
	}

	/// <summary>
	/// The fixed fields of a custom MixEnter key.
	/// </summary>
	public struct ME_CustomStruct
	{
	    public byte isMulti;
	    public byte isRoll;
	    public ushort step;
	    public uint rollDelay;
	}

	/// <summary>
	/// ME_INIT reply: mode, a pad byte, then the breath and stream settings.
	/// </summary>
	public struct MixEnter
	{
	    public byte mode;
	    public byte nullA;
	    public ME_Breath breath;
	    public ME_Light stream;
	}

	public struct ME_Light
	{
	    public ushort speed1;
	    public ushort speed2;
	}

	public enum ME_MODE_CMD : int
	{
	    BREATH = 1,
	    STREAM,
	}

	public enum ME_OFFSET : int
	{
	    INIT_STRUCT_OFFSET = 12,
	}

	public enum ME_StreamPageCmd : int
	{
	    OPEN = 0x10,
	    CLOSE = 0x1F,
	}
	#endregion

	#region FC_CMD

	/// <summary>
	/// COL precedes ROW here: column at 2, row at 3, then region 4, active flag 5, mode 6, RGB 7 to
	/// 9 and SPEED at 10.
	/// </summary>
	public enum MT_INDEX : int
	{
	    PACK_HEAD = 0,
	    MASTER,
	    COL,
	    ROW,
	    REGION,
	    ACTIVE,
	    MODE,
	    R,
	    G,
	    B,
	    SPEED,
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

	public enum MT_MODE_CMD : int
	{
	    NORMALLY = 0x01,
	    BREATH,
	    GRADIENT,
	}

	public enum MT_NormallyPageCMD : int
	{
	    OPEN = 0x10,
	    SAVE,
	    CANCEL,
	    CLOSE = 0x1F,
	}

	/// <summary>
	/// A mode byte and a filler byte come first, then one settings block per lighting mode. apm_hit
	/// reuses MB_Breath, so it holds a color and one speed.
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
	    public MB_INDICATOR indicator;
	    public MB_Light apm_gradient;
	    public MB_Breath apm_hit;
	}

	/// <summary>
	/// Page codes are not mode codes plus 0x10: MB_BREATH is 0x12, while MB_MODE_CMD.BREATH is 3,
	/// and 0x12 - 0x10 = 2 is NORMALLY.
	/// </summary>
	public enum MixButtomPageCmd : int
	{
	    OPEN = 0x10,
	    MB_EQ,
	    MB_BREATH,
	    MB_STREAM,
	    MB_STAR,
	    MB_NORMALLY,
	    MB_GRADIENT,
	    MB_ROLL,
	    MB_RIPPLE,
	    SUB_CLOSE = 0x1D,
	    SUB_CLOSE_OVER,
	    CLOSE,
	}

	/// <summary>
	/// blink reuses MC_Breath, so it carries a custom color and one speed. The MC_Light blocks hold
	/// two speeds each, and normally holds only a color.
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
	}

	public enum MixCirclePageCmd : int
	{
	    OPEN = 0x10,
		MC_APM_STREAM,
		MC_STREAM,
		MC_APM_GRADIENT,
		MC_BREATH,
		MC_GRADIENT,
		MC_STAR,
	    MC_NORMALLY,
		MC_BLINK,
		SUB_CLOSE = 0x1D,
		SUB_CLOSE_OVER,
		CLOSE,
	}

	public enum MixEnterPageCmd : int
	{
	    OPEN = 0x10,
	    ME_BREATH = 0x12,
	    ME_STREAM,
	    SUB_CLOSE = 0x1D,
	    SUB_CLOSE_OVER,
	    CLOSE,
	}

	/// <summary>
	/// The struct does not size the led array, so a default MixTop has led == null until an array
	/// is assigned.
	/// </summary>
	public struct MixTop
	{
	    public MT_Led[] led;
	}

	/// <summary>
	/// NORMALLY, BREATH and GRADIENT at 0x11 to 0x13, minus 0x10, give 1 to 3, the MT_MODE_CMD
	/// values of the same names.
	/// </summary>
	public enum MixTopPageCmd : int
	{
	    OPEN = 0x10,
	    NORMALLY,
	    BREATH,
	    GRADIENT,
	    RESET = 0x1B,
	    SELECTOR_RETURN,
	    SUB_CLOSE,
	    SUB_CLOSE_OVER,
	    CLOSE,
	}

	public enum ModModePageCmd : int
	{
	    OPEN = 0x10,
	    SAVE,
	    CANCEL,
	    CLOSE = 0x1F,
	}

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
	/// G24_ID = 0x30 is declared before SUB_CLOSE, but SUB_CLOSE resets the count to 0x1D. So
	/// SUB_CLOSE_OVER is 0x1E and CLOSE is 0x1F, not 0x31 and 0x32.
	/// </summary>
	public enum NaviPageCMD : int
	{
	    NULL = 0x00,
	    OPEN = 0x10,
	    KEY_PROG,
	    MIX_BUTTOM,
	    MIX_ATTACH,
	    MIX_TOP,
	    MIX_ENTER,
	    MIX_CIRCLE,
	    G24_ID = 0x30,
		SUB_CLOSE = 0x1D,
	    SUB_CLOSE_OVER,
	    CLOSE,
		FACTORY_RESET = 0xCC,
		IAP_MODE = 0xDD,
		LANGUAGE = 0xFD,
	    ABOUT = 0xFE,
	    TEST = 0xFF,
	}

	public enum ProgModePageCmd : int
	{
	    OPEN = 0x10,
	    SAVE,
	    RECORD,
	    COMPLETE,
	    APPLY_DELAY = 0x16,
	    CANCEL_DELAY,
	    CLOSE = 0x1F,
	}

	public enum conn_mode_t : int
	{
	    USB_MODE = 0x0F,
	    BLE_MODE1 = 0x00,
	    BLE_MODE2 = 0x01,
	}

	public struct indicator_led_t
	{
	    public byte nullA;
	    public byte r;
	    public byte g;
	    public byte b;
	}

	public struct indicator_t
	{
	    public indicator_led_t[] led;
	}

	/// <summary>
	/// Active flag, row and column of the layer key, then a filler byte.
	/// </summary>
	public struct layer_key_t
	{
	    public byte is_actived;
	    public byte row;
	    public byte col;
	    public byte nullA;
	}

	/// <summary>
	/// POWER_MODE_BIT equals LOW_POWER_MODE (0x10) and HIGH_POWER_MODE is 0, so masking a byte with
	/// 0x10 yields one of the two modes. POWER_INVALID is 240 (0xF0), which also has the 0x10 bit
	/// set, so masking alone does not tell it from LOW_POWER_MODE.
	/// </summary>
	public enum power_mode_t : int
	{
	    POWER_INVALID = 240,
	    HIGH_POWER_MODE = 0x00,
	    LOW_POWER_MODE = 0x10,
	    POWER_MODE_BIT = 0x10,
	}
	#endregion
}
