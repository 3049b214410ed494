/*
 * MT lighting state: one MT_Led for each cell, laid inline for marshaling, with a count equal to
 * the product of Total's column and row sizes.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MixTop
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (Total.REAL_COLUMN_SIZE * Total.REAL_ROW_SIZE))]
        public MT_Led[,]                        led;
    }
}
