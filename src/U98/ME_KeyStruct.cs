/*
 * Byte-packed 32-byte layout: an 8-byte header in which nullA and nullB fill offsets 2 and 3 so
 * that isCustomRGB lands at 4, then the 24-byte custom block at offset 8.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct ME_KeyStruct
    {
        public byte locked;              //!< 按键锁定标记
        public byte mode;                //!< 模式
        public byte nullA;
        public byte nullB;
        public byte isCustomRGB;         //!< 是否自定义 RBG
        public byte r;                   //!< 红色
        public byte g;                   //!< 绿色
        public byte b;                   //!< 蓝色
        public ME_CustomStruct custom;   //!< 自定义模式数据
    };
}
