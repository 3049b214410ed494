/*
 * Holds SK68 key and lighting settings as value types whose field order mirrors the packet
 * layouts. MB_Eq, for instance, has stream_speed, spec_speed, spec_count and the gains in the same
 * order and widths as FAST_CONN_CMD_INDEX bytes 5 to 16.
 */
using System;

namespace RenraDex.Keyboard.SK68
{
    // 按键灯光密集层
    public struct FullKeyProgStruct
    {
        public UInt32 crcValue;
        public UInt32 allStep;
        /// <summary>
        /// This array is null in a default instance. Assigning the struct copies only the
        /// reference, so both copies edit the same key array.
        /// </summary>
        public KeyStruct[,] key;//sk68总共有6*17的动态可编程键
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
    // 底部灯光
    public struct MB_Eq
    {
        public byte mode;
        public byte buttomMode;
        public UInt16 stream_speed;
        public UInt16 spec_speed;
        public byte spec_count;
        public sbyte main_gain;
        /// <summary>
        /// The six signed gains fill bytes 11-16 of a fast-connect packet, the span between
        /// FC_EQ_SPEC_GAIN and FC_LIGHT_SYNC_ACTIVE at 17.
        /// </summary>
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
    // 按键灯光
    public struct ME_KeyStruct
    {
        public byte locked;
        public byte mode;
        /// <summary>
        /// nullA and nullB pad locked and mode out to four bytes ahead of the color fields.
        /// </summary>
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_CustomStruct custom;
    }
}
