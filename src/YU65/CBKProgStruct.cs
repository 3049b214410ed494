/*
 * Combo key table: an 8-byte header of CRC, step total, a pad byte and key count, followed by the
 * CBKStruct entries.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.YU65
{
    //实际用于工具界面显示的全部CBK结构体
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CBKProgStruct
    {
        public uint crc_value;
        public ushort allStep; // 预留指定长度
        public byte nullA;
        public byte key_cnt;    // 预留指定长度
        public CBKStruct[] key;   // 预留指定长度
    }


    //实际用于工具界面显示的全部CBK结构体
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CBKProgStruct111
    {
        /// <summary>
        /// CBKProgStruct111 has the same 8-byte header, with is_enabled in place of nullA and no
        /// key array.
        /// </summary>
        public uint crc_value;
        public ushort allStep; // 预留指定长度
        public byte is_enabled;
        public byte key_cnt;    // 预留指定长度
    }
}
