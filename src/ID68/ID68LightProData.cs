/*
 * Declares the ID68 keyboard's command codes, packet byte positions and field layouts, on the same
 * scheme as FENVAVO_PRO. The head code is at 0, the master command at 1, and the OPEN-to-CLOSE
 * page codes are 0x10 to 0x1F. On top of that it adds combo-key macros, a media key mode, key
 * layers, a G24 channel, association, device info, battery level and CRC packets. Init data is
 * split into numbered packs, whose header layout INIT_INDEX gives. Structs mirror device blocks
 * whose sizes and alignment depend on field order.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.ID68
{
    #region 通用变量
	

	#region 快速连接

	/// <summary>
	/// Positions start at 2 here because no head or master entries are listed.
	/// </summary>
	public enum FAST_CONN_CMD_INDEX
	{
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
	#endregion

	#region 通讯协议


	/// <summary>
	/// FAST_INFO at 16 is the next single bit after 2, 4 and 8.
	/// </summary>
	public enum HEAD_CMD
	{
		FAST_CONN							= 2,
		HAND								= 4,
		MASTER_PROC							= 8,
		FAST_INFO							= 16,
	}

    #endregion

    #region 主控制命令
    /// <summary>
    /// Codes are device-specific: 13 is CBK here but INDICATOR in the FENVAVO_PRO MASTER_CMD.
    /// ASSOCIATE_CMD 171 is 0xAB, and LAG_TEST 0xDE follows IAP_MODE 0xDD.
    /// </summary>
    public enum MASTER_CMD
    {
        KEY_M1_CRC                  = 0xc1,
        KEY_M2_CRC                  = 0xc2,
        CBK_CRC                     = 0xc3,
        ME_CRC                      = 0xc5,

        DRIVER_INIT                 = 0,
        SLAVE_INIT                  = 1,
        DEV                         = 2,
        KEY_LAYER                   = 12,
        KEY                         = 3,
        KEY_SEQ                     = 4,
        CBK                         = 13,
		CBK_SEQ						= 14,
        MB                          = 5,
        MB_EQ                       = 6,
        MA                          = 7,
        MT                          = 8,
        ME                          = 9,
        ME_SEQ                      = 10,
        MC                          = 11,
        G24_SET                     = 15,


		ASSOCIATE_CMD				= 171,

        BAT                         = 0xB1,

        HOOK_OP                     = 0xE1,
        HOOK_ED                     = 0xE2,

        DRIVER_OP                   = 0xF1,
        DRIVER_ED                   = 0xF2,

        FN_OP                       = 0xF3,
        FN_ED                       = 0xF4,

        PLAY_NEXT                   = 0xf5,
        PLAY_PREVIOUS               = 0xf6,
        PLAY_PAUSE                  = 0xf7,

		SAVE_END					= 0xFE,

        FACTORY_RESET               = 0xCC,
        IAP_MODE                    = 0xDD,

        LAG_TEST                    = 0xDE,
    }
	#endregion

	#region 电源设置
	public enum BAT_CMD_INDEX 
	{
		/// <summary>
		/// The battery level is read from byte 2, right after the head and master bytes.
		/// </summary>
		BAT_LEVEL							= 2,
	}
	#endregion

	#region G24 设置
	public enum G24_INDEX
	{
		PACK_HEAD                   = 0,
        MASTER                      = 1,
		CHANNEL						= 2,
	}

	public struct G24_Config
	{
		/// <summary>
		/// Three padding bytes plus channel make 4, which puts the UInt32 addr at offset 4 with no
		/// gap.
		/// </summary>
		public byte nullA;
		public byte nullB;
		public byte nullC;
		public byte channel;
		public UInt32 addr;
	}
	#endregion

	#region 驱动配置
	
	/// <summary>
	/// Compared with MASTER_CMD, the numbers differ for the same area: KEY_M1_INIT is 2 while KEY
	/// is 3, and CBK_M1_INIT is 13 like CBK. So each value needs its own enum. 0xF0 is named
	/// INFO_INIT here.
	/// </summary>
	public enum INIT_CMD
	{
		
		KEY_M1_CRC_INIT			    = 0xc1,
		KEY_M2_CRC_INIT			    = 0xc2,
		CBK_M1_CRC_INIT				= 0xc3,
		ME_CRC_INIT                 = 0xc5,

		INIT_START					= 0,

		INFO_INIT                   = 0xF0,
		G24_INIT					= 15,


		DEV_INIT					= 1,
        LAYER_KEY_INIT              = 12,
        KEY_M1_INIT                 = 2,
        KEY_M1_SEQ_INIT             = 3,
        KEY_M2_INIT                 = 4,
        KEY_M2_SEQ_INIT             = 5,
        CBK_M1_INIT                 = 13,
        CBK_M1_SEQ_INIT             = 14,
        MB_INIT                     = 6,
        MT_INIT                     = 7,
        ME_INIT                     = 8,
        ME_SEQ_INIT                 = 10,
        MC_INIT                     = 9,
        MA_INIT                     = 11,
  

		INIT_END					= 0xfe,

		DRIVER_SLAVE_TEST			= 0xEE,
	}
	
	public enum INIT_INDEX
	{
		/// <summary>
		/// The total pack count takes bytes 3–4 and the current pack number takes 5–6, with the
		/// last pack's size in one byte at 7. Payload starts at 8, so each pack has an 8-byte
		/// header.
		/// </summary>
		PACK_HEAD							= 0,
        MASTER                              = 1,
        INIT_MODE							= 2,
		INIT_ALL_PACK_CNT                   = 3,
		INIT_CUR_PACK_CNT					= 5,
        INIT_LAST_PACK_SIZE                 = 7,
        INIT_DATA                           = 8,
	}
	#endregion
	

	#region 关联启动
	public struct MB_Associate
	{
		/// <summary>
		/// Three private padding bytes after mode make the block 4 bytes.
		/// </summary>
		public byte mode;
		byte nullA;
		byte nullB;

		byte nullC;
	}


	public enum ASSOCIATE_CMD_INDEX
	{
		PACK_HEAD							= 0,
        MASTER                              = 1,
		IS_FORCE_SET						= 2,
		ASSOCIATE_MODE						= 3,

	}

	/// <summary>
	/// 0x13 is unused. The selector codes sit at 0x1B/0x1C, below the close codes.
	/// </summary>
	public enum MB_AssociatePageCmd
	{
		OPEN							= 0x10,
		ADD                             = 0x11,
		APPLAY							= 0x12,
		DELETE							= 0x14,

		CLEAR							= 0x15,

		MOVE_UP							= 0x16,
		MOVE_DOWN						= 0x17,

		SELECTOR_OPEN					= 0x1B,
		SELECTOR_RETURN					= 0x1C,

		SUB_CLOSE						= 0x1D,
		SUB_CLOSE_OVER					= 0x1E,

		CLOSE							= 0x1F,
	}

	public enum MB_AssociateAddPageCmd
	{
		/// <summary>
		/// 0x11 is unused, so SELECT_FILE is 0x12.
		/// </summary>
		OPEN							= 0x10,

		SELECT_FILE						= 0x12,

		CANCEL							= 0x13,

		CLOSE							= 0x1F,
	}

	
	#endregion
	
	
    #endregion
	#region 呼出模块
    //-----------------------------------------按键编程
	

    #region 按键编程
    #region 按键编程类型
    public enum KEY_TYPE
    {
        KEY = 0,
        MOUSE = 1,
    }
    #endregion

    #region 模式设置

    #endregion

    #region 宏编程设置

    #endregion

    #region 媒体键设置
    #endregion

    #region 按键编程主界面
    public enum KEY_PROG_INDEX
    {
        /// <summary>
        /// KEY_MEM at 3 and the two-byte KEY_ALL_STEP at 4–5 push the key fields to start at 6.
        /// From 9 on, names share positions by layout. KEY_TYPE, KEY_STEP and MEIDA_BYTE are all 9.
        /// DES_ROW and DES_MOUSE_BUTTON are 10. DES_COL, DES_MOUSE_X, KEY_IS_ROLL and
        /// MEIDA_UP_CLEAR are all 11.
        /// </summary>
        PACK_HEAD               = 0,
        MASTER                  = 1,
        KEY_CMD_TYPE            = 2,
        KEY_MEM                 = 3,
        KEY_ALL_STEP            = 4,

        KEY_ROW                 = 6,
        KEY_COL                 = 7,
        KEY_MODE                = 8,
        KEY_TYPE                = 9,

        DES_ROW                 = 10,
        DES_COL                 = 11,

        DES_MOUSE_BUTTON        = 10,
        DES_MOUSE_X             = 11,
        DES_MOUSE_Y             = 13,
        DES_MOUSE_WHEEL         = 15,
        MODE                    = 16,
        KEY_HOT_INTERVAL        = 17,

        KEY_STEP                = 9,
        KEY_IS_ROLL             = 11,
        KEY_IS_COMBO_MODE       = 12,
        KEY_ROLL_DELAY          = 13,

        MEIDA_BYTE              = 9,
        MEIDA_DATA              = 10,
        MEIDA_UP_CLEAR          = 11,
        MEIDA_NULL              = 12,
    }

    public struct KeyStruct
    {
        /// <summary>
        /// A media block is added ahead of mod and prog. All three layouts are stored side by side
        /// in every entry.
        /// </summary>
        public byte mode;
        public byte  locked;

        public MediaKeyStruct media;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    public enum FullKeyProgPageCmd
    {
        /// <summary>
        /// MEDIA takes 0x13, which moves RESET, LOCK and SELECTOR_RETURN up by two compared with
        /// FENVAVO_PRO. 0x14 is unused.
        /// </summary>
        OPEN = 0x10,
        MOD = 0x11,
        PROG = 0x12,
        MEDIA = 0x13,

        RESET = 0x15,
        LOCK = 0x16,
        SELECTOR_RETURN = 0x17,

        IMPORT = 0x18,
        EXPORT = 0x19,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,
    }
    public enum FKP_OFFSET
    {
        /// <summary>
        /// 8 equals the two UInt32 header fields, crcValue and allStep.
        /// </summary>
        INIT_STRUCT_OFFSET = 8,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FullKeyProgStruct
    {
        public UInt32 crcValue;
        public UInt32 allStep;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DevCMD.FULL_KEY_CNT)]
        public KeyStruct[,] key;
    }
    /// <summary>
    /// Each page code is the mode plus 0x11. For example, PROG 1 maps to FullKeyProgPageCmd.PROG
    /// 0x12, and MEDIA 2 maps to 0x13.
    /// </summary>
    public enum KEY_MODE
    {
        MOD             = 0,
        PROG            = 1,
        MEDIA           = 2,
    }
    #endregion
    #endregion 按键编程
    #region 按键编程-组合宏

     //-----------------------------------------组合宏编程
    public enum CBK_CFG_INDEX 
    {
        /// <summary>
        /// ALL_STEP takes 3–4 and CNT is at 5, then each combo has NUM at 6, ACTIVED at 7 and TRIG
        /// at 8. MODE also uses 8. From 9 on, the values match KEY_PROG_INDEX: MOD_TYPE, PROG_STEP
        /// and MEIDA_BYTE are 9, like KEY_TYPE.
        /// </summary>
        PACK_HEAD                   = 0,
        MASTER                      = 1,
        CMD                         = 2,
        ALL_STEP                    = 3,
        CNT                         = 5,

        NUM                         = 6,
        ACTIVED                     = 7,
        TRIG                        = 8,

        MODE                        = 8,
        MOD_TYPE                    = 9,
        MOD_DES_ROW                 = 10,
        MOD_DES_COL                 = 11,
        MOD_DES_MOUSE_BUTTON        = 10,
        MOD_DES_MOUSE_X             = 11,
        MOD_DES_MOUSE_Y             = 13,
        MOD_DES_MOUSE_WHEEL         = 15,
        MOD_MODE                    = 16,
        MOD_HOT_INTERVAL            = 17,

        PROG_STEP                   = 9,
        PROG_IS_ROLL                = 11,
        KEY_IS_COMBO_MODE           = 12,
        PROG_ROLL_DELAY             = 13,

        MEIDA_BYTE                  = 9,
        MEIDA_DATA                  = 10,
        MEIDA_UP_CLEAR              = 11,
    }

    public enum CBK_CMD
    {
        /// <summary>
        /// Import uses three codes in a row, 0x05 to 0x07.
        /// </summary>
        CBK_TRIG1_SET               = 0x01,
        CBK_TRIG2_SET               = 0x02,

        CBK_SET                     = 0x03,
        CBK_REMOVE                  = 0x04,
        CBK_IMPORT                  = 0x05,
        CBK_IMPORT_START            = 0x06,
        CBK_IMPORT_GET              = 0x07,

        CBK_CLEAR                   = 0x08,
    }

    public enum CBKP_OFFSET 
    {
        /// <summary>
        /// 8 is the CBKProgStruct header: 4 for crc_value, 2 for allStep and 1 each for nullA and
        /// key_cnt.
        /// </summary>
        INIT_STRUCT_OFFSET          = 8,
    }
    #region 组合宏结构体

    public struct CBKProgStruct111
    {
        /// <summary>
        /// This has the same 8-byte header as CBKProgStruct, but is_enabled sits where that struct
        /// has nullA, and there is no combo table.
        /// </summary>
        public uint crc_value;
        public UInt16 allStep;
		public byte is_enabled;
        public byte key_cnt;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct CBKStruct 
    {
        /// <summary>
        /// The five UInt32 fields hold the trigger rows in order. They sit between the media block
        /// and the mod and prog layouts, so field order sets where each block starts.
        /// </summary>
        public byte is_actived;
        public byte mode;

        public MediaKeyStruct media;

        public UInt32 trig_key_row0;
        public UInt32 trig_key_row1;
        public UInt32 trig_key_row2;
        public UInt32 trig_key_row3;
        public UInt32 trig_key_row4;

        public ModeKeyStruct    mod;

        public ProgKeyStruct    prog;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CBKProgStruct 
    {
        public uint crc_value;
        public UInt16 allStep;
        public byte nullA;
        public byte key_cnt;

        [MarshalAs(UnmanagedType.ByValArray , SizeConst = DevCMD.CBK_LAYER_CNT)]
        public CBKStruct[] key;
    }

    /// <summary>
    /// IMPORT and EXPORT are placed above CLOSE, at 0x20 and 0x21, beyond the 0x1F end the other
    /// page enums keep.
    /// </summary>
    public enum ComboKeyProgPageCmd
    {
        OPEN = 0x10,
        ADD = 0x11,
        DEL = 0x12,
        SAVE = 0x14,
        CLEAR = 0x15,
        CHANGE = 0x16,

        SELECTOR_OPEN = 0x1B,
        SELECTOR_RETURN = 0x1C,

        SUB_CLOSE = 0x1D,
        SUB_CLOSE_OVER = 0x1E,
        CLOSE = 0x1F,

        IMPORT = 0x20,
        EXPORT = 0x21
    }

    public enum CBKTrigPageCmd
    {
        /// <summary>
        /// MOD, PROG and MEDIA take 0x1A–0x1C in KEY_MODE order. SELECTOR_RETURN at 0x1D has the
        /// same value as SUB_CLOSE elsewhere, so codes from different page enums must never be
        /// compared by value.
        /// </summary>
        OPEN                            = 0x10,
        SAVE			                = 0x11,
        RECORD			                = 0x12,
        COMPLETE		                = 0x13,
        APPLY_DELAY		                = 0x16,
        CANCEL_DELAY	                = 0x17,
        CLEAR			                = 0x18,
        NEXT			                = 0x19,
        MOD                             = 0x1A,
        PROG                            = 0x1B,
        MEDIA                           = 0x1C,
        SELECTOR_RETURN                 = 0x1D,

        CLOSE                           = 0x1F,
    }
    #endregion
    #endregion 按键编程-组合宏
    #region 按键编程-导线模式切换
    //-----------------------------------------切换有线/无线模式

	public enum KEY_LAYER_CONFIG_INDEX
	{
		PACK_HEAD							       = 0,
		MASTER								       = 1,
		KEY_LAYER							       = 2,

		//KEY_LAYER2 是在 KEY_LAYER1的基础上修改
		KEY_LAYER1_ACTIVE					       = 3,
		/// <summary>
		/// Row and column of the layer key follow the active flag, one byte each.
		/// </summary>
		LAYER_KEY_ROW						       = 4,
		LAYER_KEY_COL						       = 5,
	}

	/// <summary>
	/// 0x13–0x1E are unused.
	/// </summary>
	public enum KeyLayerPageCmd
	{
		OPEN								    = 0x10,
		SAVE								    = 0x11,
		CANCEL								    = 0x12,

		CLOSE								    = 0x1F,
	}
    #endregion

    #endregion
    #region 指示灯模块

    #region 指示灯配置相关功能
	//-----------------------------------------Indicator


	public struct MB_Breath
	{
		/// <summary>
		/// dir, padding, the custom flag and r, g, b add up to 6 bytes, which places the UInt16
		/// speed1 at offset 6 with no padding.
		/// </summary>
		public byte dir;
		public byte nullA;
		public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
		public UInt16 speed1;
	}
	/// <summary>
	/// This enum, like several beside it, has only OPEN and CLOSE.
	/// </summary>
	public enum MB_BreathPageCmd
	{
        OPEN            = 0x10,
		CLOSE           = 0x1F,
	}

	





    public enum MB_CrossPageCmd
    {
        OPEN            = 0x10,
        CLOSE           = 0x1F,
    }

    public enum MB_BumpPageCmd
    {
        OPEN            = 0x10,
        CLOSE           = 0x1F,
    }

	public enum MB_BlinkPageCmd
	{
		OPEN			= 0x10,
		CLOSE			= 0x1F,
	}

    public enum MB_DonutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }
	public struct MB_Eq
	{
		public byte mode;
        public byte buttomMode;
		/// <summary>
		/// stream_speed and spec_speed take offsets 2 and 4, then nullA is at 6. The seven signed
		/// gains take bytes 7–13.
		/// </summary>
		public UInt16 stream_speed;
		public UInt16 spec_speed;
		public byte nullA;
		public sbyte main_gain;//0-9
		public sbyte spec_gain1;//0-9
		public sbyte spec_gain2;
		public sbyte spec_gain3;
		public sbyte spec_gain4;
		public sbyte spec_gain5;
		public sbyte spec_gain6;
	}

	/// <summary>
	/// SET_RECORD_DEVICE and the style codes use 0x01–0x03, below OPEN. EQ_EXT_RESET takes 0x1E,
	/// where other pages put SUB_CLOSE_OVER.
	/// </summary>
	public enum MB_EqPageCmd
	{
        OPEN                    =   0x10,
		SET_RECORD_DEVICE		=	0x01,
		STYLE_DYANMIC			=	0x02,//动态
		STYLE_SLOW			    =	0x03,//缓动
		EQ_EXT_RESET		    =   0x1E,

		CLOSE					=	0x1F,
		
		
		TEST_ADD				= 	0xE0,	
	}


	public struct MB_INDICATOR
	{
		/// <summary>
		/// Three MB_Normally blocks, one each for num, caps and slk.
		/// </summary>
		public MB_Normally num;
		public MB_Normally caps;
		public MB_Normally slk;
	}

	/// <summary>
	/// This 0–4 numbering is separate from INIT_CMD and MASTER_CMD.
	/// </summary>
	public enum LIGHT_INIT_CMD
	{
		MB_INIT_CMD				    =0,
		MT_INIT_CMD				    =1,
		ME_INIT_CMD				    =2,
		MEC_SEQ_INIT_CMD		    =3,
		EQ_INIT_CMD				    =4,
	}
    #endregion

    #endregion
    #region 空格灯模块

    #region 空格灯
    //----------------------------------------控空格灯

	public struct ME_Breath
	{
		/// <summary>
		/// The flag and three colour bytes take 4 bytes, so speed1 sits at offset 4.
		/// </summary>
		public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
		public UInt16 speed1;
	}

	public enum ME_BreathPageCmd
	{
        OPEN                    = 0x10,
		CLOSE                   = 0x1F,
	}


	/// <summary>
	/// Two UInt16 speeds, four bytes in all.
	/// </summary>
	public struct ME_Light
	{
		public UInt16 speed1;
		public UInt16 speed2;
	}

	public enum ME_StreamPageCmd
	{
        OPEN                    = 0x10,
		CLOSE                   = 0x1F,
	}


    #region 空格按键编程




    #endregion

    #endregion

    #region 单边灯

    public enum MA_MODE_CMD
    {
        RIPPLE                  = 0x01,
        LASER                   = 0x02,
    }

    /// <summary>
    /// These match the FENVAVO_PRO MA_INDEX position for position.
    /// </summary>
    public enum MA_INDEX
    {
        PACK_HEAD               = 0,
        MASTER                  = 1,
        MODE                    = 2,
        SPEED1                  = 3,
        SPEED2                  = 5,
        IS_CUSTOM_RGB           = 7,
        R                       = 8,
        G                       = 9,
        B                       = 10,
    }

    public enum MA_RipplePageCmd
    {
        OPEN                    = 0x10,
        CLOSE                   = 0x1F,
    }

    public enum MA_LaserPageCmd
    {
        OPEN                    = 0x10,
        CLOSE                   = 0x1F,
    }
    #endregion 单边灯


    #region 指示灯

    public struct indicator_led_t
	{
		/// <summary>
		/// The padding byte comes first and the colour follows, making each entry 4 bytes.
		/// </summary>
		public byte nullA;
		public byte r;
		public byte g;
		public byte b;
	}

	public struct indicator_t 
	{
        /// <summary>
        /// Three 4-byte LED entries make 12 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray , SizeConst = 3)]
        public indicator_led_t[] led;
	}

    #endregion 周边灯
    #region 更多区域灯

    //-----------------------------------------按键模块灯
    public enum DEV_INFO_CMD_INDEX
	{
        /// <summary>
        /// The serial number takes bytes 2–7, six bytes before the ROM version at 8.
        /// </summary>
        DI_SERIAL_NUM                              = 2,
        DI_ROM_VER                                 = 8,
	}

	public enum DEV_INDEX
	{
		/// <summary>
		/// FN_MB_MODE at 18 and FN_MC_MODE at 19 have no field in DevCfg.
		/// </summary>
		PACK_HEAD							       = 0,
        MASTER                                     = 1,
        DEV_MODE					               = 2,
        KEY_MEM_NUM                                = 3,
		BRIGHT						               = 4,
		LIGHT_MODE					               = 5,
		MC_BRIGHT					               = 6,
		MC_IS_SYNC					               = 7,
        MULTIPLEX_CONFIG                           = 8,
        KEY_DELAY                                  = 9,

        ME_ARGB_SPEED                              = 10,
        ME_SPREAD_SPEED                            = 12,

        MT_BREATH_SPEED                            = 14,
        MT_GRADIENT_SPEED                          = 15,

        MULTIPLEX_CONFIG2                          = 16,
        MULTIPLEX_CONFIG3                          = 17,

        FN_MB_MODE                                 = 18,
        FN_MC_MODE                                 = 19,
	}

	public struct DevCfg
	{
        /// <summary>
        /// Each field's packet position in DEV_INDEX is its offset here plus 2. For example,
        /// meArgbSpeed at offset 8 maps to ME_ARGB_SPEED at 10, and mtBreathSpeed at offset 12 maps
        /// to MT_BREATH_SPEED at 14.
        /// </summary>
        public byte devPlexConfig;
        public byte keyMemNum;
        public byte bright;
        public byte light_mode;
        public byte circleBright;
        public byte circleSync;
        public byte multiPlexConfig;
        public byte keyDelay;

        public UInt16 meArgbSpeed;
        public UInt16 meSpreadSpeed;

        public byte mtBreathSpeed;
        public byte mtGradientSpeed;

        public byte multiPlexConfig2;
        public byte multiPlexConfig3;
    }

    #region 更多区域 - 关于

    public enum AboutPageCmd
    {
        /// <summary>
        /// COPY_ID and LAG_TEST take 0x11 and 0x12.
        /// </summary>
        OPEN        =   0x10,
        COPY_ID     =   0x11,
        LAG_TEST    =   0x12,
        CLOSE       =   0x1F,
    }
    #endregion

    #region 更多区域 - 媒体按键
    public enum CRC_INDEX
    {
        /// <summary>
        /// The layer byte at 2 comes before the CRC value, which starts at 3.
        /// </summary>
        CRC_LAYER                   = 2,
        CRC_VALUE                   = 3,
    }
    #endregion
    #endregion


    #endregion
}
