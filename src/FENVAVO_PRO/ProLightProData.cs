/*
 * Declares the command codes, packet byte positions and field layouts that the FENVAVO_PRO
 * keyboard code uses to build and read device packets and configuration blocks. Index enums give
 * byte positions inside a packet: the head code sits at 0 and the master command at 1. Gaps
 * between their values show which fields take two bytes. Page-command enums list the codes each
 * settings screen handles, in a shared range from OPEN at 0x10 to CLOSE at 0x1F. Structs mirror
 * device-side blocks for key programming and for each lighting zone, and C# structs default to
 * sequential layout, so their field order must not change.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
	#region PRO公用
	/// <summary>
	/// CONFIG sits at 0x01, apart from SAVE_START and SAVE_END, which take the top codes 0xFD and
	/// 0xFE.
	/// </summary>
	public enum FAST_CONN_CMD
	{
		CONFIG				= 0x01,
		SAVE_START			= 0xFD,
		SAVE_END			= 0xFE,
	}
	

	/// <summary>
	/// FC_EQ_STREAM_SPEED at 5 and FC_EQ_SPEC_SPEED at 7 each take two bytes, because the next
	/// index is two higher. FC_EQ_SPEC_GAIN at 11 leaves six bytes before FC_LIGHT_SYNC_ACTIVE at
	/// 17.
	/// </summary>
	public enum FAST_CONN_CMD_INDEX
	{
		PACK_HEAD							= 0,
		MASTER								= 1,
		FC_DEV_MODE							= 2,
		FC_MB_ACTIVE						= 3,
		FC_MB_MODE							= 4,
		FC_EQ_STREAM_SPEED					= 5,
		FC_EQ_SPEC_SPEED					= 7,
		FC_EQ_SPEC_COUNT					= 9,
		FC_EQ_MAIN_GAIN						= 10,
		FC_EQ_SPEC_GAIN						= 11,
		FC_LIGHT_SYNC_ACTIVE				= 17,	
		FC_ROM_VERSION						= 18,
	}

	/// <summary>
	/// Each value is a single bit (2, 4, 8).
	/// </summary>
	public enum HEAD_CMD
	{
		FAST_CONN							= 2,
		HAND								= 4,
		MASTER_PROC							= 8,
	}

	/// <summary>
	/// IsPlaying is read-only here, and inheriting INotifyPropertyChanged lets bindings react when
	/// a player raises a change for it.
	/// </summary>
	public interface ISoundPlayer : INotifyPropertyChanged
	{
		bool IsPlaying { get; }
	}
	#endregion

	#region 用户手册
	/// <summary>
	/// SUB_CLOSE and SUB_CLOSE_OVER are written in decimal, but 29 and 30 are 0x1D and 0x1E, so
	/// they sit between the sub-page codes 0x11–0x16 and CLOSE at 0x1F, as in the other page enums.
	/// TEST at 255 is 0xFF.
	/// </summary>
	public enum NaviPageCMD
	{
		//主要用户手册界面起点
		NULL                                = 0x00,
		OPEN								= 0x10,

		//按键编程
		KEY_PROG							= 0x11,

		//指示灯
		MIX_BUTTOM							= 0x12,
		MIX_ATTACH							= 0x13,
		MIX_TOP								= 0x14,
		MIX_ENTER							= 0x15,
		MIX_CIRCLE							= 0x16,

		G24_ID								= 0x30, 

		SUB_CLOSE							= 29,
		SUB_CLOSE_OVER						= 30,
		CLOSE								= 0x1F,

		/// <summary>
		/// These two values equal the MASTER_CMD entries of the same names.
		/// </summary>
		FACTORY_RESET						= 0xCC,
		IAP_MODE							= 0xDD,

		LANGUAGE							= 0xFD,
		ABOUT								= 0xFE,
		TEST								= 255,
	}
	#endregion
	#region 呼出功能

	//-----------------------------------------按键编程
	public struct ModeKeyStruct
	{
		/// <summary>
		/// Packet positions in KEY_PROG_INDEX follow this field order. type is at 6, keyRow at 7,
		/// keyCol at 8 and mouseButton at 9. mouseX takes 10–11, mouseY takes 12–13, mouseWheel is
		/// at 14, mode at 15 and interval at 16–17.
		/// </summary>
		public byte type;
		public byte keyRow;
		public byte keyCol;

		public byte mouseButton;
		public UInt16 mouseX;
		public UInt16 mouseY;
		public byte mouseWheel;

		public byte mode;
		public UInt16 interval;
	}

	public struct ProgKeyStruct
	{
		/// <summary>
		/// The prog positions in KEY_PROG_INDEX follow these fields: step takes 6–7, isRoll is at
		/// 8, nullA at 9 and rollDelay at 10–11.
		/// </summary>
		public UInt16 step;
		public byte isRoll;
		public byte nullA;
		public UInt16 rollDelay;
		public byte nullB;
		public byte nullC;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 64)]
		UInt32 keyEvent0;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 64)]
		UInt32 keyEvent1;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 64)]
		UInt32 keyEvent2;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 64)]
		UInt32 keyEvent3;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 64)]
		UInt32 keyEvent4;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 64)]
		UInt32 keyEvent5;
	}

	public struct KeyStruct
	{
		/// <summary>
		/// The mod and prog layouts sit side by side, not overlaid, so every key entry holds room
		/// for both.
		/// </summary>
		public byte mode;
		public byte locked;

		public ModeKeyStruct mod;
		public ProgKeyStruct prog;
	}

	public enum KEY_PROG_INDEX
	{
        /// <summary>
        /// Several names share a position, so which name applies depends on the key's layout.
        /// KEY_STEP and KEY_TYPE are both 6. KEY_IS_ROLL matches DES_COL at 8, PROG_NULL matches
        /// DES_MOUSE_BUTTON at 9, and KEY_ROLL_DELAY matches DES_MOUSE_X at 10. KEY_ALL_STEP at 18
        /// follows the two-byte interval at 16–17.
        /// </summary>
        PACK_HEAD			= 0,
		MASTER				= 1,
		KEY_CMD_TYPE		= 2,
		KEY_ALL_STEP		= 18,

		KEY_ROW				= 3,
		KEY_COL				= 4,
		KEY_MODE			= 5,
		KEY_TYPE			= 6,

		DES_ROW				= 7,
		DES_COL				= 8,

		DES_MOUSE_BUTTON	= 9,
		DES_MOUSE_X			= 10,
		DES_MOUSE_Y			= 12,
		DES_MOUSE_WHEEL		= 14,
		MODE				= 15,
		KEY_HOT_INTERVAL	= 16,

		KEY_STEP			= 6,
		KEY_IS_ROLL			= 8,
		PROG_NULL			= 9,

		KEY_ROLL_DELAY		= 10,
	}

	

	public enum FullKeyProgPageCmd
	{
		OPEN                    = 0x10,
        MOD                     = 0x11,
        PROG		            = 0x12,

		RESET			        = 0x13,
		LOCK			        = 0x14,
		SELECTOR_RETURN	        = 0x15,

		SUB_CLOSE               = 0x1D,
		SUB_CLOSE_OVER          = 0x1E,
		CLOSE                   = 0x1F,
	}
	
	public enum FKP_OFFSET
	{
		/// <summary>
		/// 8 equals the two four-byte header fields, crcValue and allStep, that come before the key
		/// table in FullKeyProgStruct.
		/// </summary>
		INIT_STRUCT_OFFSET			                                = 8,
	}

	/// <summary>
	/// Sequential layout keeps the header order crcValue, allStep, key table. The table size 16 *
	/// 16 = 256 gives one entry per row and column of a 16x16 matrix, row by row (the marshaller
	/// fills only a one-dimensional array).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FullKeyProgStruct
	{
		public uint crcValue;
		public uint allStep;
		[MarshalAs(UnmanagedType.ByValArray , SizeConst = 16 * 16)]
		public KeyStruct[] key;
	}

	#endregion 按键编程

	#region 指示灯


	
	


	/// <summary>
	/// The mode byte is followed by one padding byte. A settings block for every effect is stored
	/// at once, so changing mode leaves the other effects' values in place.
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
		public MB_INDICATOR  indicator;
		public MB_Light apm_gradient;
		public MB_Breath apm_hit;
	}


	public struct indicator_t
	{
		/// <summary>
		/// The count is fixed at three LED entries.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray , SizeConst = 3)]
		public indicator_led_t[] led;
	}



	/// <summary>
	/// R, G and B take one byte each at 5, 6 and 7, after the INDEX, ACTIVE and MODE bytes.
	/// </summary>
	public enum INDICATOR_INDEX
	{
		PACK_HEAD				= 0,
		MASTER					= 1,
		INDEX					= 2,
		ACTIVE					= 3,
		MODE					= 4,
		R						= 5,
		G						= 6,
		B						= 7,
	}









	/// <summary>
	/// The effect codes run 0x11–0x18, then the close codes take 0x1D–0x1F.
	/// </summary>
	public enum MixButtomPageCmd
	{
		OPEN                            = 0x10,
		MB_EQ				            = 0x11,
		MB_BREATH			            = 0x12,
		MB_STREAM			            = 0x13,
		MB_STAR				            = 0x14,
		MB_NORMALLY			            = 0x15,
		MB_GRADIENT			            = 0x16,
		MB_ROLL				            = 0x17,
		MB_RIPPLE			            = 0x18,
		
		SUB_CLOSE                       = 0x1D,
		SUB_CLOSE_OVER                  = 0x1E,
		CLOSE                           = 0x1F,
	}

	#endregion 指示灯

	#region 周边灯







	/// <summary>
	/// Like MixButtom, a mode byte and a padding byte come before the effect blocks. blink reuses
	/// the MC_Breath layout.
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









	/// <summary>
	/// These codes follow a different order from the fields of MixCircle, so a code can't be mapped
	/// to a field by position.
	/// </summary>
	public enum MixCirclePageCmd
	{
		OPEN                    = 0x10,
		
		MC_APM_STREAM           = 0x11,
		MC_STREAM               = 0x12,
		MC_APM_GRADIENT         = 0x13,
		MC_BREATH               = 0x14,
		MC_GRADIENT             = 0x15,
		MC_STAR                 = 0x16,
		MC_NORMALLY             = 0x17,
        MC_BLINK                = 0x18,

        SUB_CLOSE               = 0x1D,
		SUB_CLOSE_OVER          = 0x1E,
		CLOSE                   = 0x1F,
	}

	#endregion 周边灯

	#region 空格灯




	/// <summary>
	/// nullA is private, so it keeps the padding byte after mode without letting callers set it.
	/// </summary>
	public struct MixEnter
	{
		public byte mode;

		byte nullA;

		public ME_Breath breath;

		public ME_Light stream;
	}

	/// <summary>
	/// 0x11 is skipped, so ME_BREATH starts at 0x12.
	/// </summary>
	public enum MixEnterPageCmd
	{
        OPEN        			= 0x10,
        
        ME_BREATH				= 0x12,
		ME_STREAM				= 0x13,
			
		SUB_CLOSE				= 0x1D,
		SUB_CLOSE_OVER			= 0x1E,
		CLOSE					= 0x1F,
	}





	public struct ME_CustomStruct
	{
		/// <summary>
		/// isMulti, isRoll and the two-byte step add up to 4 bytes. This puts rollDelay at offset
		/// 4, aligned for a UInt32 with no padding under sequential layout.
		/// </summary>
		public byte isMulti;
		public byte isRoll;
		public UInt16 step;

		//勿改变uint32的位置	
		public UInt32 rollDelay;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 64)]
		UInt32 keyEvent0;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 64)]
		UInt32 keyEvent1;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 64)]
		UInt32 keyEvent2;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 64)]
		UInt32 keyEvent3;
	}


	/// <summary>
	/// The header takes 4 + 2 + 1 + 1 + 3 + 1 = 12 bytes before the 256-entry key table. The
	/// private nullA rounds it to a multiple of 4.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MixEnterStruct
	{
		public UInt32 crc_value;
		public UInt16 allStep;
		//整体灯效模式
		public byte entireMode;
		//灯效颜色
		public byte entireCustomRGB;
		public byte entireR;
		public byte entireG;
		public byte entireB;
		byte nullA;

		[MarshalAs(UnmanagedType.ByValArray , SizeConst = 16 * 16)]
		public ME_KeyStruct[] key;
	}

	#endregion

	#region 顶灯

	/// <summary>
	/// One byte per colour channel, three bytes in all.
	/// </summary>
	public struct MT_Light
	{
		public byte r;
		public byte g;
		public byte b;
	}

	public enum MT_MODE_CMD
	{
		NORMALLY				= 0x01,
		BREATH					= 0x02,
		GRADIENT				= 0x03,
	}

	/// <summary>
	/// Column comes before row here, at 2 then 3. KEY_PROG_INDEX uses the opposite order, with row
	/// before column.
	/// </summary>
	public enum MT_INDEX
	{
		PACK_HEAD				= 0,
        MASTER                  = 1,
        COL     				= 2,
        ROW						= 3,
		REGION					= 4,
		ACTIVE					= 5,
        MODE					= 6,
		R						= 7,
        G						= 8,
        B						= 9,
		SPEED					= 10,
	}

	/// <summary>
	/// Only normally and breath colours are stored per LED, although MT_MODE_CMD also lists
	/// GRADIENT.
	/// </summary>
	public struct MT_Led
	{
		public byte actived;
		public byte mode;
		public MT_Light normally;
		public MT_Light breath;
	}

	public struct MixTop
	{
		/// <summary>
		/// The LED count is fixed at 30.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray , SizeConst = 30)]
		public MT_Led[] led;
	}


	/// <summary>
	/// RESET and SELECTOR_RETURN use 0x1B and 0x1C, just below the close codes.
	/// </summary>
	public enum MixTopPageCmd
	{
		OPEN                    = 0x10,
		NORMALLY                = 0x11,
		BREATH                  = 0x12,
		GRADIENT                = 0x13,

		RESET                   = 0x1B,
		SELECTOR_RETURN         = 0x1C,

		SUB_CLOSE               = 0x1D,
		SUB_CLOSE_OVER          = 0x1E,
		CLOSE                   = 0x1F,
	}
	#endregion 顶灯

	#region 单边灯

	public enum MA_MODE_CMD
	{
        RIPPLE          = 0x01,
		LASER			= 0x02,
	}

	/// <summary>
	/// SPEED1 takes 3–4 and SPEED2 takes 5–6. The custom-colour flag is at 7 and R, G, B are at
	/// 8–10.
	/// </summary>
	public enum MA_INDEX
	{
		PACK_HEAD				= 0,
        MASTER                  = 1,
        MODE					= 2,
		SPEED1					= 3,
		SPEED2					= 5,
		IS_CUSTOM_RGB           = 7,
		R						= 8,
		G						= 9,
		B						= 10,
	}
	#endregion 单边灯

	#region 按键灯

	public struct layer_key_t
	{
		/// <summary>
		/// The trailing nullA pads each entry to four bytes.
		/// </summary>
		public byte is_actived;
		public byte row;
		public byte col;
		public byte nullA;
	}

	#endregion 按键编程

	#region 电池模块
	/// <summary>
	/// The area numbers here differ from INIT_CMD. For example, KEY is 3, while KEY_M1_INIT is 2.
	/// So values must not be cast between the two enums, although the CRC codes 0xC1, 0xC2 and 0xC5
	/// match. Open and end actions come in pairs (0xE1/0xE2, 0xF1/0xF2, 0xF3/0xF4).
	/// </summary>
	public enum MASTER_CMD
	{
        KEY_M1_CRC              = 0xC1,
        KEY_M2_CRC              = 0xC2,
        ME_CRC                  = 0xC5,

		DRIVER_INIT				= 0,
        SLAVE_INIT              = 1,

		G24_ID					= 15,
		DEV						= 2,
        KEY_LAYER               = 12,
        KEY                     = 3,
        KEY_SEQ                 = 4,
        MB                      = 5,
        MB_EQ                   = 6,
        MA                      = 7,
        MT                      = 8,
        ME                      = 9,
        ME_SEQ                  = 10,
        MC                      = 11,
		INDICATOR				= 13,

		ME_HOOK					= 14,
		BAT						= 0xB1,

		HOOK_OP					= 0xE1,
		HOOK_ED					= 0xE2,

		DRIVER_OP				= 0xF1,
		DRIVER_ED				= 0xF2,

		FN_OP					= 0xF3,
		FN_ED					= 0xF4,

		PLAY_NEXT				= 0xf5,
		PLAY_PREVIOUS			= 0xf6,
		PLAY_PAUSE				= 0xf7,

		FACTORY_RESET			= 0xCC,
		IAP_MODE				= 0xDD,
	}

	public struct DevCfg
	{
		/// <summary>
		/// Six one-byte settings come first, then the two UInt16 speeds at offsets 6 and 8. Two
		/// private padding bytes bring the size to 12.
		/// </summary>
		public byte bright;
		public byte dev_mode;
		public byte buttom_actived;
		public byte enter_actived;
		public byte top_actived;
		public byte sync_actived;
		public UInt16 breath_speed;
		public UInt16 gradient_speed;

		byte nullA;
		byte nullB;
	}
	#endregion

	#region G24对码




	#endregion
	#region 数据包传输
	public enum conn_mode_t
	{
		/// <summary>
		/// USB uses 0x0F, while the two BLE modes use 0x00 and 0x01.
		/// </summary>
		USB_MODE					= 0x0f,
		BLE_MODE1					= 0x00, 
		BLE_MODE2					= 0x01,

	}
	public enum power_mode_t
	{
		/// <summary>
		/// POWER_MODE_BIT equals LOW_POWER_MODE, so masking a status byte with it gives 0x00 for
		/// high power and 0x10 for low power. POWER_INVALID 0xF0 also has that bit set, so it masks
		/// to 0x10 unless it is checked first.
		/// </summary>
		POWER_INVALID				= 0XF0,
		HIGH_POWER_MODE				= 0x00,
		LOW_POWER_MODE				= 0x10,
		POWER_MODE_BIT				= 0X10,
	}
	#endregion

	#region 初始化列表
	/// <summary>
	/// Declaration order is not numeric. For example, ME_SEQ_INIT is 10 and MC_INIT is 9, so the
	/// values, not their order, define each step.
	/// </summary>
	public enum INIT_CMD
	{
		
		KEY_M1_CRC_INIT			    = 0xc1,
		KEY_M2_CRC_INIT			    = 0xc2,
		ME_CRC_INIT                 = 0xc5,

		INIT_START					= 0,

		DEV_INFO                    = 0xF0,


		DEV_INIT					= 1,
        LAYER_KEY_INIT              = 12,
        KEY_M1_INIT                 = 2,
        KEY_M1_SEQ_INIT             = 3,
        KEY_M2_INIT                 = 4,
        KEY_M2_SEQ_INIT             = 5,
        MB_INIT                     = 6,
        MT_INIT                     = 7,
        ME_INIT                     = 8,
        ME_SEQ_INIT                 = 10,
        MC_INIT                     = 9,
        MA_INIT                     = 11,
		INDICATOR_INIT				= 13,


		INIT_END					= 0xfe,

		// The dongle answers each init step under a name of its own (the step's code echoed): G24_ID to INIT_START,
		// UUID_ID to DEV_INFO, DEV_MODE to DEV_INIT, REMOTE_LISTEN to INIT_END. The mode and key-setting replies
		// the page passes over carry the codes of their pages (NaviPageCMD).
		G24_ID						= INIT_START,
		UUID_ID						= DEV_INFO,
		DEV_MODE					= DEV_INIT,
		REMOTE_LISTEN				= INIT_END,
		DEV_KEY_SETTING				= 0x11,
		MB_MODE						= 0x12,
		MT_MODE						= 0x14,
		ME_MODE						= 0x15,

		/// <summary>
		/// 0xEE lies outside both the area range and the CRC codes.
		/// </summary>
		DRIVER_SLAVE_TEST			= 0xEE,
	}
	

	#endregion
}
