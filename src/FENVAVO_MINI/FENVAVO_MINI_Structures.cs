/*
 * Lays out FENVAVO_MINI key-programming and lighting data, both as records and as packet byte
 * positions. Structs marked Pack = 1 have no padding, so their size is the sum of their field
 * widths and field order is byte order; structs without the attribute take the default layout.
 * Each lighting area pairs a *_MODE_CMD enum, an *_INDEX enum of packet offsets and a record with
 * one sub-record per effect. Some records line up byte for byte with a packet range, as
 * ModeKeyStruct does with KEY_PROG_INDEX 6 to 17.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.FENVAVO_MINI
{


    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct KeyStruct
    {
        /// <summary>
        /// Every key carries both a single-key record (mod) and a macro record (prog). mode and
        /// locked take one byte each, so with Pack = 1 mod starts at byte 2, and because mod is 12
        /// bytes, prog starts at byte 14.
        /// </summary>
        public byte mode;
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    //单键编程：单个宏
    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct ModeKeyStruct
    {
        /// <summary>
        /// 12 bytes with Pack = 1. From type to interval, the order and widths match KEY_PROG_INDEX
        /// from KEY_TYPE 6 to KEY_HOT_INTERVAL 16, so this record lines up with packet bytes 6 to
        /// 17.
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
    /// Has no StructLayout attribute, so it takes the default sequential layout. Its eight public
    /// bytes (step, isRoll, nullA, rollDelay) match KEY_PROG_INDEX offsets 6 to 11, and six private
    /// uints follow them.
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

    public enum FKP_OFFSET
    {
        /// <summary>
        /// 0x08 equals the eight bytes of crcValue and allStep that come before key in
        /// FullKeyProgStruct.
        /// </summary>
        INIT_STRUCT_OFFSET = 0x08
    }

    public struct FullKeyProgStruct
    {
        public uint crcValue;
        public uint allStep;
        public KeyStruct[,] key;
    }


    public enum ME_MODE_CMD
    {
        BREATH = 1,
        STREAM = 2
    }

    public enum ME_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        /// <summary>
        /// SPEED1 and SPEED2 are two bytes each (3–4 and 5–6), and the colour flag and R, G, B
        /// follow at 7 to 10; MB_INDEX and MA_INDEX use the same positions.
        /// </summary>
        SPEED1 = 3,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        R = 8,
        G = 9,
        B = 10
    }

    public enum ME_HOOK_INDEX
    {
        PACK_HEAD = 0,
        MASTER_CMD = 1,
        /// <summary>
        /// The keyboard block spans bytes 2 to 16, fifteen bytes, before the mouse field at 17.
        /// </summary>
        HOOK_KB = 2,
        HOOK_MOUSE = 17
    }

    public enum ME_OFFSET
    {
        /// <summary>
        /// 0x0C equals the 12-byte fixed head of MixEnterStruct ahead of its key array: the
        /// four-byte crc_value, the two-byte allStep and six single bytes.
        /// </summary>
        INIT_STRUCT_OFFSET = 0x0C
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct ME_Light
    {
        public ushort speed1;
        public ushort speed2;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct ME_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MixEnter
    {
        /// <summary>
        /// 12 bytes with Pack = 1: mode, a pad byte, the six-byte breath record and the four-byte
        /// stream record.
        /// </summary>
        public byte mode;
        private byte nullA;
        public ME_Breath breath;
        public ME_Light stream;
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
        /// <summary>
        /// 32 bytes with Pack = 1: eight single bytes, then the 24-byte custom record (two flag
        /// bytes, a two-byte step, a four-byte rollDelay and 16 reserved bytes).
        /// </summary>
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
        private byte is_magnet;
        public ME_KeyStruct[,] key;
    }

    /////////////////////////////////////////////////////////////
    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct layer_key_t
    {
        public byte is_actived;
        public byte row;
        public byte col;
        public byte nullA;
    }

    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_LAYER = 2,
        /// <summary>
        /// Bytes 3 to 5 hold the same fields as layer_key_t (is_actived, row, col), in the same
        /// order.
        /// </summary>
        KEY_LAYER1_ACTIVE = 3,
        LAYER_KEY_ROW = 4,
        LAYER_KEY_COL = 5
    }

    /*
     *  not multiple key prog
     *  only one key or none
    */

    public enum KEY_PROG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_CMD_TYPE = 2,
        /// <summary>
        /// Listed early, but KEY_ALL_STEP sits at 18, just past the two-byte KEY_HOT_INTERVAL at
        /// 16.
        /// </summary>
        KEY_ALL_STEP = 18,
        KEY_ROW = 3,
        KEY_COL = 4,
        KEY_MODE = 5,
        /// <summary>
        /// KEY_TYPE through KEY_HOT_INTERVAL follow ModeKeyStruct field by field. DES_MOUSE_X and
        /// DES_MOUSE_Y take two bytes each, which is why DES_MOUSE_WHEEL comes at 14.
        /// </summary>
        KEY_TYPE = 6,
        DES_ROW = 7,
        DES_COL = 8,
        DES_MOUSE_BUTTON = 9,
        DES_MOUSE_X = 10,
        DES_MOUSE_Y = 12,
        DES_MOUSE_WHEEL = 14,
        MODE = 15,
        KEY_HOT_INTERVAL = 16,
        /// <summary>
        /// A second layout starts here and reuses offsets 6 to 11 in ProgKeyStruct order. KEY_STEP
        /// shares 6 with KEY_TYPE, and KEY_ROLL_DELAY shares 10 with DES_MOUSE_X, so which name
        /// applies depends on the packet.
        /// </summary>
        KEY_STEP = 6,
        KEY_IS_ROLL = 8,
        PROG_NULL = 9,
        KEY_ROLL_DELAY = 10
    }

    /************************
     * MB buttom
    */

    public enum MB_MODE_CMD
    {
        EQ = 1,
        NORMALLY = 2,
        BREATH = 3,
        GRADIENT = 4,
        STREAM = 5,
        STAR = 6,
        RIPPLE = 8,
        /// <summary>
        /// INDICATOR 0xF0 lies far outside the 1–0x0B range of effect codes, and 7 and 9 have no
        /// name.
        /// </summary>
        INDICATOR = 0xF0,
        APM_GRADIENT = 0x0A,
        APM_HIT = 0x0B
    }

    public enum MB_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        MODE = 2,
        SPEED1 = 3,
        SPEED2 = 5,
        IS_CUSTOM_RGB = 7,
        /// <summary>
        /// Offset 7 carries three names (IS_CUSTOM_RGB, INDICATOR_NUM and EQ_MODE), and 8 to 10
        /// carry both colour and EQ names, so what bytes 7 to 10 hold depends on the packet.
        /// </summary>
        INDICATOR_NUM = 7,
        R = 8,
        G = 9,
        B = 10,

        EQ_MODE = 7,
        EQ_FRE_NUM = 8,
        EQ_MAIN_GAIN = 9,
        EQ_SPEC_GAIN = 10
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MB_Eq
    {
        /// <summary>
        /// 14 bytes with Pack = 1. The gains are sbyte, so each ranges from -128 to 127.
        /// </summary>
        public byte mode;
        public byte fre_mode;
        public ushort stream_speed;
        public ushort spec_speed;
        public byte cur_spec_index;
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
    public struct MB_INDICATOR
    {
        public MB_Normally num;
        public MB_Normally caps;
        public MB_Normally slk;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MixButtom
    {
        /// <summary>
        /// 60 bytes with Pack = 1: mode and a pad byte, eq 14, normally 4, breath 6, gradient,
        /// stream and star at 4 each, indicator 12, apm_gradient 4 and apm_hit 6.
        /// </summary>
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

    public enum INDICATOR_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        INDEX = 2,
        ACTIVE = 3,
        MODE = 4,
        R = 5,
        G = 6,
        B = 7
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
        BLINK = 8
    }

    public enum MC_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        /// <summary>
        /// MODE sits at 3, not 2 as in MB_INDEX, so each later field moves one byte on: speeds at
        /// 4–5 and 6–7, the colour flag at 8, and R, G, B at 9 to 11.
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
        /// <summary>
        /// 38 bytes with Pack = 1: two header bytes, breath 6, five four-byte speed records,
        /// normally 4 and blink 6.
        /// </summary>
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

    /***********************
     * M attach
    */
    public enum MA_MODE_CMD
    {
        RIPPLE = 1,
        /// <summary>
        /// LASER has no explicit value, so it equals 2.
        /// </summary>
        LASER
    }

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
        B = 10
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
        B = 9,
        SPEED = 10
    }

    public struct MixTop
    {
        /// <summary>
        /// A one-dimensional array reference; the GD64SE MixTop uses a two-dimensional one.
        /// </summary>
        public MT_Led[] led;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MT_Led
    {
        /// <summary>
        /// 8 bytes with Pack = 1: two single bytes and two three-byte MT_Light colours.
        /// </summary>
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

    public struct indicator_t
    {
        public indicator_led_t[] led;
    }
    public struct indicator_led_t
    {
        public byte nullA;
        public byte r;
        public byte g;
        public byte b;
    }
}
