/*
 * Byte-packed 4-byte color stored in a, r, g, b order. It is marked Serializable like MT_Led,
 * which embeds it.
 */
using System;
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1), Serializable]
    public struct MT_Light
    {
        public byte a;       //!< 透明度（ARGB）
        public byte r;       //!< 红色
        public byte g;       //!< 绿色
        public byte b;       //!< 蓝色
    }
}
