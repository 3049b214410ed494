/*
 * Holds the SK61 key and lighting configuration as plain value types, one struct per section with
 * nested structs per mode. Their field order mirrors the byte offsets of the packet-layout enums;
 * ModeKeyStruct, for example, follows KEY_PROG_INDEX. Fields named nullA and nullB are padding, as
 * in layer_key_t, where three one-byte fields plus nullA make four. The arrays inside these
 * structs are references, so copying a struct shares its array, and a default instance leaves the
 * array null until one is assigned.
 */
using System;

namespace RenraDex.Keyboard.SK61
{
    // 快捷键
    public struct layer_key_t
    {
        /// <summary>
        /// is_actived, row and col follow KEY_LAYER_CONFIG_INDEX bytes 3 to 5 in order.
        /// </summary>
        public byte is_actived; //是否应用 0否 1是
        public byte row;
        public byte col;
        public byte nullA;
    }
    // 按键灯光密集层
    public struct FullKeyProgStruct
    {
        public UInt32 crcValue;
        public UInt32 allStep;
        /// <summary>
        /// default(FullKeyProgStruct).key is null, and the dimensions come from whoever creates the
        /// array.
        /// </summary>
        public KeyStruct[,] key;//sk61总共有7*15的动态可编程键
    }
    public struct KeyStruct
    {
        // 按键设定mode KEY_MODE ,局部mode是具体的实现
        public byte mode;
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
        public MediaKeyStruct media;
    }
    // 宏键的固定字段 (ProgKey 去掉步骤数组)
    public struct ProgKeyStruct
    {
        /// <summary>
        /// step, isRoll, nullA and rollDelay match KEY_PROG_INDEX bytes 6-7, 8, 9 and 10 onward.
        /// </summary>
        public UInt16 step;
        public byte isRoll;
        public byte nullA;
        public UInt16 rollDelay;
    }
    // 多媒体键 (MediaKey)
    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        public byte nullA;
    }
    // 单键自定义光效的固定字段 (ME_Custom 去掉步骤数组)
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public UInt16 step;
        /// <summary>
        /// Four bytes wide, matching the gap between ME_INDEX.ROLL_DELAY (14) and STEP (18).
        /// </summary>
        public UInt32 rollDelay;
    }
    public struct ModeKeyStruct
    {
        /// <summary>
        /// Field order and widths follow KEY_PROG_INDEX from KEY_TYPE (6) to KEY_HOT_INTERVAL
        /// (16-17), with two bytes each for mouseX and mouseY.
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
    // 底部灯光
    public struct MixButtom
    {
        /// <summary>
        /// The fields after nullA hold one settings struct for each of the nine MB_MODE_CMD
        /// entries.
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
    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;
        public UInt16 stream_speed;
        public UInt16 spec_speed;
        public byte spec_count;
        /// <summary>
        /// The gains are signed, from -128 to 127.
        /// </summary>
        public sbyte main_gain;
        public sbyte spec_gain1;
        public sbyte spec_gain2;
        public sbyte spec_gain3;
        public sbyte spec_gain4;
        public sbyte spec_gain5;
        public sbyte spec_gain6;
    }
    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
    public struct MB_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public UInt16 speed1;
    }
    public struct MB_Light
    {
        public UInt16 speed1;
        public UInt16 speed2;
    }
    // 周边灯光
    public struct MixCircle
    {
        /// <summary>
        /// Nine mode fields, one per MC_MODE_CMD entry but in a different order. blink and
        /// apm_reptile reuse the color-plus-speed shape of MC_Breath.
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
        public MC_Breath apm_reptile;
    }
    public struct MC_Breath
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public UInt16 speed1;
    }
    public struct MC_Light
    {
        public UInt16 speed1;
        public UInt16 speed2;
    }
    public struct MC_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
    // 面板灯光
    public struct MixTop
    {
        /// <summary>
        /// This array is null in a default MixTop, and copies of a MixTop share it.
        /// </summary>
        public MT_Led[,] led;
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
    // 按键灯光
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
}
