/*
 * Lays out the GD64SE key, macro, media and lighting records and the byte positions of their
 * packets. Pack = 1 structs have no padding, so each size is the plain sum of its field widths.
 * Each lighting area pairs a mode enum, an *_INDEX enum and a record with one sub-record per
 * effect. GD64SE differs from the FENVAVO boards in detail: MixButtom has roll, ripple and wind
 * records, MixCircle adds apm_reptile, MixTop holds a two-dimensional LED grid, and ME_INDEX and
 * SEQ_INDEX carry key positions and step fields inside the packet.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.GD64SE
{


    //单键编程：单个宏
    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct ModeKeyStruct
    {
        /// <summary>
        /// 12 bytes with Pack = 1. The two-byte mouseX, mouseY and interval sit at offsets 4, 6 and
        /// 10.
        /// </summary>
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
    /// Has no StructLayout attribute, so it takes the default sequential layout. The eight public
    /// bytes come first, then six private uints, 32 bytes in all with no padding.
    /// </summary>
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte nullA;
        public ushort rollDelay;
        public byte nullB;
        public byte nullC;
        /* 宏文件使用 */
        private uint
            offsetAddr;
        private uint usedSize;
        private uint currFlashAddr;
        private uint flashSize;
        private uint write_num;
        private uint read_num;
    }

    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        private byte mediaMaro;
    }


    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }

    /////////////////////////////////////////////////////////////
    /// <summary>
    /// 当前指令类型
    /// </summary>
    public enum MB_MODE_CMD
    {
        /// <summary>
        /// Values 1 to 9 run without gaps, and each has a same-named field in MixButtom. INDICATOR
        /// and the APM modes of the FENVAVO boards are absent.
        /// </summary>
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
        /// <summary>
        /// Bytes 7 to 10 carry both colour names and EQ names. EQ_BUTTOM_MODE at 8 stands where the
        /// FENVAVO boards put EQ_FRE_NUM, and it matches buttomMode in MB_Eq.
        /// </summary>
        EQ_BUTTOM_MODE = 8,
        EQ_MAIN_GAIN = 9,
        EQ_SPEC_GAIN = 10
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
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

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MB_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MB_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MixButtom
    {
        /// <summary>
        /// 50 bytes with Pack = 1: mode and a pad byte, the 14-byte eq, normally 4, breath 6, then
        /// six four-byte speed records from gradient to wind.
        /// </summary>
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

    /***********************
     * MC
    */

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
        APM_REPTILE = 9
    }

    public enum MC_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        /// <summary>
        /// MODE at 3, one past MB_INDEX, shifts the speeds to 4–5 and 6–7 and the colour bytes to 8
        /// to 11.
        /// </summary>
        MODE = 3,
        SPEED1 = 4,
        SPEED2 = 6,
        IS_CUSTOM_RGB = 8,
        R = 9,
        G = 10,
        B = 11
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MC_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MC_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MC_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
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
        /// <summary>
        /// apm_reptile brings MixCircle to 44 bytes with Pack = 1, six more than the FENVAVO_MINI
        /// record.
        /// </summary>
        public MC_Breath apm_reptile;
    }

    /***********************
     * ME
    */

    public enum ME_MODE_CMD
    {
        /// <summary>
        /// Values 1 to 4 are the MixEnterPageCmd codes 0x11 to 0x14 minus 0x10, and CUSTOM 5 lines
        /// up with PROG 0x15 the same way.
        /// </summary>
        SINGLE = 1,
        AREA = 2,
        LAZER = 3,
        RIPPLE = 4,
        CUSTOM = 5
    }

    public enum ME_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        /// <summary>
        /// After the command byte at 2, ME_ALL_STEP takes two bytes (3–4), and KEY_COL at 5 comes
        /// before KEY_ROW at 6. IS_LOCK to LED_B are single bytes at 7 to 12, in ME_KeyStruct's
        /// order of locked, mode, isCustomRGB, r, g and b, with its two pad bytes left out.
        /// </summary>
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
        /// <summary>
        /// ROLL_DELAY has four bytes (14–17) before STEP at 18, the width of
        /// ME_CustomStruct.rollDelay. The packet puts rollDelay ahead of step, while the struct
        /// keeps step first.
        /// </summary>
        ROLL_DELAY = 14,
        STEP = 18
    }

    public enum ME_OFFSET
    {
        /// <summary>
        /// 0x0C equals the 12-byte fixed head of MixEnterStruct: the four-byte crc_value, the
        /// two-byte allStep and six single bytes.
        /// </summary>
        INIT_STRUCT_OFFSET = 0x0C
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
        private uint reserved1;
        private uint reserved2;
        private uint reserved3;
        private uint reserved4;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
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

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MixEnterStruct
    {
        public uint crc_value;
        public ushort allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        private byte nullA;
        /// <summary>
        /// An array reference indexed in two dimensions. Each ME_KeyStruct element is 32 bytes with
        /// Pack = 1: eight single bytes plus the 24-byte custom record.
        /// </summary>
        public ME_KeyStruct[,] key;
    }

    /***********************
     * M top
    */

    public enum MT_MODE_CMD
    {
        NORMALLY = 1,
        BREATH = 2,
        GRADIENT = 3
    }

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
        B = 9
    }

    public struct MixTop
    {
        /// <summary>
        /// Two-dimensional here, unlike the one-dimensional led array of the FENVAVO_MINI MixTop.
        /// Each MT_Led is 8 bytes with Pack = 1.
        /// </summary>
        public MT_Led[,] led;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MT_Led
    {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MT_Light
    {
        public byte r;
        public byte g;
        public byte b;
    }

    /***********************
     * SEQ
    */

    public enum SEQ_INDEX
    {
        /// <summary>
        /// Bytes 3 to 7 repeat the pack counters of INIT_INDEX: two-byte totals at 3 and 5 and a
        /// one-byte last-pack value at 7. Then come the key position (col at 8, row at 9), a
        /// two-byte ALL_STEP at 10 and a four-byte STEP_INTERVAL at 12 to 15, before the step
        /// fields from 16.
        /// </summary>
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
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
        /// <summary>
        /// STEP_MOUSE shares 17 with STEP_COL, so byte 17 starts either the key column or the mouse
        /// field. STEP_STATUS stays at 19 in both cases.
        /// </summary>
        STEP_MOUSE = 17,
        STEP_STATUS = 19
    }

    public enum power_mode_t
    {
        POWER_INVALID = 0xf0,
        HIGH_POWER_MODE = 0x00,
        /// <summary>
        /// LOW_POWER_MODE is set from POWER_MODE_BIT, so both equal 0x10, and Enum.ToString may
        /// return either name for that value.
        /// </summary>
        LOW_POWER_MODE = POWER_MODE_BIT,
        POWER_MODE_BIT = 0x10,
    }

    public enum conn_mode_t
    {
        USB_MODE = 0x0f,
        BLE_MODE1 = 0x00,
        BLE_MODE2 = 0x01,
    }
}
