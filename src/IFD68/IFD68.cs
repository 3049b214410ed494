/*
 * Defines a second keyboard's constants and layouts, parallel to the ID68 set: packet offsets,
 * init and master command codes, page commands and setting structs, plus the ISoundPlayer
 * interface. Many names match ID68, but the layouts differ. Here MB_INDEX has no DIR byte, so
 * every field after MODE sits one byte earlier, and MT_Light has no alpha. Implicit enum members
 * count on from the member before them, so inserting one moves every later offset or code.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.IFD68
{
	public enum AboutPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	/// <summary>
	/// 广播包电池指示
	/// </summary>
	public enum BAT_CMD_INDEX
	{
		/// <summary>
		/// The battery level is read from byte 2.
		/// </summary>
		BAT_LEVEL = 2
	}
	
	public enum CRC_INDEX
	{
		CRC_LAYER = 2,
		CRC_VALUE,
	}
	
	/// <summary>
	/// Each DevCfg field offset plus 2 gives the packet offset. For example, devMode 0 → DEV_MODE
	/// 2, meArgbSpeed at struct byte 8 → ME_ARGB_SPEED 10–11, meSpreadSpeed → 12–13, and
	/// mtGradientSpeed 13 → 15. FN_MB_MODE at 17 leaves two bytes before FN_MC_MODE at 19.
	/// </summary>
	public enum DEV_INDEX
	{
		PACK_HEAD = 0,
		MASTER,
		DEV_MODE,
		KEY_MEM_NUM,
		BRIGHT,
		LIGHT_MODE,
		MC_BRIGHT,
		MC_IS_SYNC,
		MULTIPLEX_CONFIG,
		KEY_DELAY,
		ME_ARGB_SPEED,
		ME_SPREAD_SPEED = 12,
		MT_BREATH_SPEED = 14,
		MT_GRADIENT_SPEED,
		FN_MB_MODE = 17,
		FN_MC_MODE = 19,
	}

	/// <summary>
	/// Two ushorts at struct offsets 8 and 10 are already aligned, so there is no padding and the
	/// struct is 16 bytes.
	/// </summary>
	public struct DevCfg
	{
		public byte devMode;
		public byte keyMemNum;
		/// <summary>
		/// 背光灯整体亮度
		/// </summary>
		public byte bright;
		/// <summary>
		/// 灯光当前所处模式(主界面下边栏八种灯光模式)
		/// </summary>
		public byte light_mode;

		public byte circleBright;
		public byte circleSync;
		/// <summary>
		/// 复用模式配置(bit0、bit1蓝牙模式配置 bit7键层1激活配置)
		/// </summary>
		public byte multiPlexConfig;
		public byte keyDelay;
		public ushort meArgbSpeed;
		public ushort meSpreadSpeed;
		public byte mtBreathSpeed;
		public byte mtGradientSpeed;
		/// <summary>
		/// 配置八种灯光模式状态同步、互斥 bit7(bit 0 1 2 3 4 5 6：6种主灯光模式 bit7：FN连接模式）
		/// </summary>
		public byte syncActiveMode;
		public byte nullA;
	}

	/// <summary>
	/// 快速链接配置
	/// </summary>
	public enum FAST_CONN_CMD_INDEX
	{
		/// <summary>
		/// Follows MB_Eq from stream_speed on: FC_EQ_STREAM_SPEED 5–6 and FC_EQ_SPEC_SPEED 7–8 are
		/// ushorts, then FC_EQ_SPEC_COUNT 9 and FC_EQ_MAIN_GAIN 10. FC_EQ_SPEC_GAIN 11 starts the
		/// six gains, and 11 + 6 = 17 is where FC_LIGHT_SYNC_ACTIVE sits. The gains are sbyte in
		/// MB_Eq, so they are signed.
		/// </summary>
		FC_DEV_MODE = 2,
		FC_MB_ACTIVE = 3,
		FC_MB_MODE = 4,
		FC_EQ_STREAM_SPEED = 5,
		FC_EQ_SPEC_SPEED = 7,
		FC_EQ_SPEC_COUNT = 9,
		FC_EQ_MAIN_GAIN = 10,
		FC_EQ_SPEC_GAIN = 11,
		FC_LIGHT_SYNC_ACTIVE = 17,
		FC_ROM_VERSION = 18,
	}

	/// <summary>
	/// 8 equals FullKeyProgStruct's header before key: crcValue 4 + allStep 4.
	/// </summary>
	public enum FKP_OFFSET
	{
		INIT_STRUCT_OFFSET = 8,
	}
	
	/// <summary>
	/// MOD, PROG and MEDIA take 17–19 by counting on from OPEN. 20 is unused. RESET is pinned at
	/// 21, so LOCK is 22 and SELECTOR_RETURN 23, and the closes take 29–31.
	/// </summary>
	public enum FullKeyProgPageCmd
	{
		OPEN = 16,
		MOD,
		PROG,
		MEDIA,
		RESET = 21,
		LOCK,
		SELECTOR_RETURN,
		SUB_CLOSE = 29,
		SUB_CLOSE_OVER,
		CLOSE,
	}

	/// <summary>
	/// key is a 2D array reference: copies of the struct share it, and it is null by default.
	/// </summary>
	public struct FullKeyProgStruct
	{
		public uint crcValue;
		/// <summary>
		/// 整体宏步数
		/// </summary>
		public uint allStep;
		/// <summary>
		/// 0-7162 key 0-119 bytes ps:后面四位为0由于数据对齐
		/// </summary>
		public KeyStruct[,] key;
	}

	/// <summary>
	/// Each value is a single distinct bit: 0x02, 0x04, 0x08.
	/// </summary>
	public enum HEAD_CMD
	{
		FAST_CONN = 0x02,
		HAND = 0x04,
		MASTER_PROC = 0x08,
	}

	/// <summary>
	/// INIT_CMD and MASTER_CMD share the CRC codes 0xC1, 0xC2, 0xC5 and 0x0C for the key layer, but
	/// differ elsewhere. MB_INIT is 0x06 while MASTER_CMD.MB is 0x05 and MASTER_CMD.MB_EQ is 0x06,
	/// so a same-named code can't be assumed equal across the two.
	/// </summary>
	public enum INIT_CMD
	{
		KEY_M1_CRC_INIT		= 0xC1,
		KEY_M2_CRC_INIT		= 0xC2,
		ME_CRC_INIT			= 0xC5,
		INIT_START			= 0x00,
		DEV_INFO			= 0xF0,
		DEV_INIT			= 0x01,
		LAYER_KEY_INIT		= 0x0C,
		KEY_M1_INIT			= 0x02,
		KEY_M1_SEQ_INIT		= 0x03,
		KEY_M2_INIT			= 0x04,
		KEY_M2_SEQ_INIT		= 0x05,
		MB_INIT				= 0x06,
		MT_INIT				= 0x07,
		ME_INIT				= 0x08,
		ME_SEQ_INIT			= 0x0A,
		MC_INIT				= 0x09,
		MA_INIT				= 0x0B,
		INIT_END			= 0xFE,
		DRIVER_SLAVE_TEST	= 0xEE,
	}

	/// <summary>
	/// The three two-byte counters come after INIT_MODE, and data starts at byte 8.
	/// </summary>
	public enum INIT_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		INIT_MODE = 2,
		/// <summary>
		/// 2个byte
		/// </summary>
		INIT_ALL_PACK_CNT = 3,
		/// <summary>
		/// 2个byte
		/// </summary>
		INIT_CUR_PACK_CNT = 5,
		/// <summary>
		/// 2个byte
		/// </summary>
		INIT_LAST_PACK_SIZE = 7,
		INIT_DATA = 8,
	}

	/// <summary>
	/// Because it extends INotifyPropertyChanged, consumers can subscribe to PropertyChanged on any
	/// implementer. IsPlaying is read-only through this interface.
	/// </summary>
	public interface ISoundPlayer : INotifyPropertyChanged
	{
		bool IsPlaying { get; }
	}

	public enum KEY_LAYER_CONFIG_INDEX
	{
		PACK_HEAD = 0,
		MASTER,
		KEY_LAYER,
		KEY_LAYER1_ACTIVE,
		LAYER_KEY_ROW,
		LAYER_KEY_COL,
	}
	
	/// <summary>
	/// In the mod group, KEY_TYPE 6 through KEY_HOT_INTERVAL 16–17 carry ModeKeyStruct's 12 bytes
	/// in field order, with DES_MOUSE_X and DES_MOUSE_Y two bytes each. 6 + 12 = 18 is
	/// KEY_ALL_STEP. KEY_TYPE, KEY_STEP and MEIDA_BYTE are all 6, so Enum.GetName on a number may
	/// return a name from another group.
	/// </summary>
	public enum KEY_PROG_INDEX
	{
		PACK_HEAD = 0,
		MASTER,
		KEY_CMD_TYPE,
		KEY_ALL_STEP = 18,

		//for mod
		KEY_ROW = 3,
		KEY_COL,
		KEY_MODE,
		KEY_TYPE,
		DES_ROW,
		DES_COL,
		DES_MOUSE_BUTTON,
		DES_MOUSE_X,
		DES_MOUSE_Y = 12,
		DES_MOUSE_WHEEL = 14,
		MODE,
		KEY_HOT_INTERVAL,

		//for prog
		KEY_STEP = 6,
		KEY_IS_ROLL = 8,
		PROG_NULL,
		KEY_ROLL_DELAY,

		//for media
		MEIDA_BYTE = 6,
		MEIDA_DATA,
		MEIDA_UP_CLEAR,
		MEIDA_NULL,
	}

	public enum KeyLayerPageCmd
	{
		OPEN = 16,
		SAVE,
		CANCEL,
		CLOSE = 31,
	}

	/// <summary>
	/// mod, prog and media sit side by side rather than overlapping, so every key carries room for
	/// all three.
	/// </summary>
	public struct KeyStruct
	{
		public byte mode;
		public byte locked;
		public ModeKeyStruct mod;
		public ProgKeyStruct prog;
		public MediaKeyStruct media;
	}

	/// <summary>
	/// Counts from 0 with no explicit values.
	/// </summary>
	public enum LIGHT_INIT_CMD
	{
		MB_INIT_CMD,
		MT_INIT_CMD,
		ME_INIT_CMD,
		MEC_SEQ_INIT_CMD,
		EQ_INIT_CMD,
	}

	/// <summary>
	/// OP/ED codes come in pairs: 0xE1/0xE2, 0xF1/0xF2, 0xF3/0xF4. FACTORY_RESET 0xCC and IAP_MODE
	/// 0xDD equal NaviPageCMD's 204 and 221.
	/// </summary>
	public enum MASTER_CMD
	{
		KEY_M1_CRC = 0xC1,
		KEY_M2_CRC = 0xC2,
		ME_CRC = 0xC5,
		DRIVER_INIT = 0x00,
		SLAVE_INIT = 0x01,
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
		SAVE_END = 0xFE,
		FACTORY_RESET = 0xCC,
		IAP_MODE = 0xDD,
	}

	/// <summary>
	/// Uses the same offsets as this file's MB_INDEX, without the EQ names.
	/// </summary>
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
		LASER,
	}

	public enum MA_RipplePageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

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

	/// <summary>
	/// The two speeds are ushorts and every gain is a signed byte. FAST_CONN_CMD_INDEX lays them
	/// out in this field order.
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
	/// SET_RECORD_DEVICE 1 and TEST_ADD 0xE0 lie outside the 16–31 band of OPEN and CLOSE, while
	/// EQ_EXT_RESET 0x1E (30) lies inside it.
	/// </summary>
	public enum MB_EqPageCmd
	{
		OPEN = 16,
		SET_RECORD_DEVICE = 0x01,
		EQ_EXT_RESET = 0x1E,
		CLOSE = 31,
		TEST_ADD = 0xE0,
	}

	public enum MB_GradientPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	/// <summary>
	/// With no DIR byte, SPEED1 is 3–4, SPEED2 5–6 and the colour 7–10, one byte lower than in
	/// ID68. EQ_MODE = 7 and the three names after it count on to 10, overlapping the colour
	/// offsets.
	/// </summary>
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
		EQ_MODE = 7,
		EQ_BUTTOM_MODE,
		EQ_MAIN_GAIN,
		EQ_SPEC_GAIN,
	}

	/// <summary>
	/// Holds only the two speeds and no colour, unlike the ID68 struct of this name.
	/// </summary>
	public struct MB_Light
	{
		public ushort speed1;
		public ushort speed2;
	}

	/// <summary>
	/// Starts at EQ = 1 with no zero member, so default(MB_MODE_CMD) matches no name.
	/// </summary>
	public enum MB_MODE_CMD
	{
		EQ = 1,
		NORMALLY,
		BREATH,
		GRADIENT,
		STREAM,
		STAR,
		ROLL,
		RIPPLE,
		WIND,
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
	/// Same offsets as ID68's MC_INDEX, including the unnamed byte 2.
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

	/// <summary>
	/// Holds only the two speeds.
	/// </summary>
	public struct MC_Light
	{
		public ushort speed1;
		public ushort speed2;
	}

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
	/// There is no CMD_TYPE or alpha: COL 2, ROW 3, REGION 4, then ACTIVE 5 and MODE 6 as in ID68,
	/// and R, G, B at 7–9, matching the three-byte MT_Light.
	/// </summary>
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

	/// <summary>
	/// Four bytes here (adding is_up_clear and a reserved byte) against two in ID68.
	/// </summary>
	public struct MediaKeyStruct
	{
		public byte index;
		public byte data;
		public byte is_up_clear;
		private byte reserved;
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
	/// The fields follow MB_MODE_CMD 1–9. stream through wind use the speed-only MB_Light, while
	/// breath uses MB_Breath, which holds colour and one speed.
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

	/// <summary>
	/// Sub-pages stop at 25, so the closes stay at 29–31. DC, DC_PLUS and PWM take 33–35, the same
	/// values as ID68's SettingPageCmd.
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
		SUB_CLOSE = 29,
		SUB_CLOSE_OVER = 30,
		CLOSE = 31,
		DC = 33,
		DC_PLUS = 34,
		PWM = 35,
	}
}
