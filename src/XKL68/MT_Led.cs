/*
 * One MT key, 10 bytes packed: active flag, mode, and separate normally and breath colours.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [System.Serializable]
    public struct MT_Led
    {
        public byte                          actived;
        public byte                          mode;
        public MT_Light                         normally;
        public MT_Light                         breath;
    }
}
