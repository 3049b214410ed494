/*
 * Holds only a two-dimensional grid of MT_Led entries.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct MixTop
    {
        public MT_Led[,] led;
    };
}
