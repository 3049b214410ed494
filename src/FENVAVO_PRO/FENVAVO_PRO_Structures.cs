/*
 * Gives FENVAVO_PRO its own copies of the packet offsets, mode codes and effect records, with the
 * same numbers and field widths as the FENVAVO_MINI ones. Each *_INDEX enum puts PACK_HEAD at 0
 * and MASTER at 1, and a multi-byte field leaves a gap as wide as itself before the next offset.
 * Pack = 1 records have no padding, so their size is the sum of their field widths. MB_INDICATOR,
 * MB_MODULE and indicator_led_t use the default layout instead.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    /********************
     * G24 id
    */

    public enum G24ID_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        /// <summary>
        /// G24_ID starts at 2 and G24_CHANNEL at 6, so the ID takes four bytes, 2 to 5.
        /// </summary>
        G24_ID = 2,
        G24_CHANNEL = 6
    }

    /*********************
     * MB struct
    */
    [StructLayout(LayoutKind.Sequential, Pack = 1)] //.net中必需加上封包（1字节）
    public struct MB_Eq
    {
        /// <summary>
        /// 14 bytes with Pack = 1. The gains are sbyte, from -128 to 127.
        /// </summary>
        public byte mode;
        public byte fre_num;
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
    public struct MB_Right
    {
        /// <summary>
        /// Same six-byte layout as MB_Breath: colour flag, R, G, B and a two-byte speed.
        /// </summary>
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ushort speed1;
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
        /// Offset 7 has three names, and 8 to 10 have both colour and EQ names, so which name
        /// applies depends on the packet.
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
        /// INDICATOR 0xf0 lies well outside the 1–0x0b run of effect codes, and 7 and 9 have no
        /// name.
        /// </summary>
        INDICATOR = 0xf0,
        APM_GRADIENT = 0x0a,
        APM_HIT = 0x0b
    }

    /********************
     * MC
    */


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
        /// MODE at 3, one past MB_INDEX, pushes the speeds to 4–5 and 6–7 and the colour bytes to 8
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


    /********************
     * ME
    */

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
       BREATH=1,
       /// <summary>
       /// STREAM has no explicit value, so it equals 2.
       /// </summary>
       STREAM
    }

    public enum ME_INDEX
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

    public enum ME_HOOK_INDEX      //MAX_LEN-15=49
    {
        /// <summary>
        /// The keyboard block covers bytes 2 to 16, fifteen bytes, before HOOK_MOUSE at 17.
        /// </summary>
        PACK_HEAD = 0,
        MASTER_CMD = 1,
        HOOK_KB = 2,
        HOOK_MOUSE = 17
    }

    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x0C
    }

    /*********************
     * Buttom Indicator
    */
    public struct MB_INDICATOR
    {
        /// <summary>
        /// Three four-byte colour records, 12 bytes in all. All their fields are single bytes, so
        /// no padding appears even without Pack = 1.
        /// </summary>
        public MB_Normally num;
        public MB_Normally caps;
        public MB_Normally slk;
    }
    public struct MB_MODULE
    {
        /// <summary>
        /// Same two record types, in the same order, as the last two fields of the FENVAVO_MINI
        /// MixButtom.
        /// </summary>
        public MB_Light apm_gradient;
        public MB_Breath apm_hit;
    }
    public struct indicator_led_t
    {
        /// <summary>
        /// Four bytes per LED, with the pad byte first.
        /// </summary>
        public byte nullA;
        public byte r;
        public byte g;
        public byte b;
    }
    /*******************/

    public enum KEY_LAYER_CONFIG_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        KEY_LAYER = 2,
        KEY_LAYER1_ACTIVE = 3,
        LAYER_KEY_ROW = 4,
        LAYER_KEY_COL = 5
    }

    /*************************
     * CRC
    */

    public enum CRC_INDEX
    {
        CRC_LAYER = 2,
        CRC_VALUE = 3
    }

    public enum BAT_CMD_INDEX
    {
        BAT_LEVEL = 2
    }

    /*********************************
     * INIT
    */

    public enum INIT_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        INIT_MODE = 2,
        /// <summary>
        /// Both pack counters are two bytes (3–4 and 5–6), and INIT_LAST_PACK_SIZE is one byte, so
        /// data starts at 8.
        /// </summary>
        INIT_ALL_PACK_CNT = 3,
        INIT_CUR_PACK_CNT = 5,
        INIT_LAST_PACK_SIZE = 7,
        INIT_DATA = 8
    }

    public enum LIGHT_INIT_CMD
    {
        MB_INIT_CMD = 0x00,
        MT_INIT_CMD = 0x01,
        ME_INIT_CMD = 0x02,
        MEC_SEQ_INIT_CMD = 0x03,
        EQ_INIT_CMD = 0x04
    }
    /*********************************
     * About
    */
    public enum AboutPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F
    }

    public enum DEV_INDEX
    {
        PACK_HEAD = 0,
        MASTER = 1,
        BRIGHT = 2,
        DEV_MODE = 3,
        BUTTOM_ACTIVED = 4,
        ENTER_ACTIVED = 5,
        TOP_ACTIVED = 6,
        SYNC_ACTIVED = 7,
        /// <summary>
        /// The two MT speeds take two bytes each, 8–9 and 10–11, after six single-byte settings at
        /// 2 to 7.
        /// </summary>
        MT_BREAETH_SPEED = 8,
        MT_GRADIENT_SPEED = 10
    }
}
