using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.Pro64
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct ME_CustomStruct
    {
        /// <summary>
        /// Packed to 24 bytes: 1+1+2+4, then four 4-byte channel actions.
        /// </summary>
        public byte isMulti;             //!< 是否启用并行模式
        public byte isRoll;               //!< 是否循环
        public ushort step;                //!< 动作周期
        public uint rollDelay;                  //!< 循环等待时间
        /// <summary>
        /// The four channel actions stay private, yet they still take up 16 bytes, so the record
        /// size does not change.
        /// </summary>
        private uint    rfst_r;                 //!< 自定义模式红色动作
        private uint    rfst_g;                 //!< 自定义模式绿色动作
        private uint    rfst_b;                 //!< 自定义模式蓝色动作
        private uint    rfst_a;                 //!< 自定义模式透明度动作
    };
}
