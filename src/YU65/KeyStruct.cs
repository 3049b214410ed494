/*
 * One key entry, 48 bytes packed: mode, lock flag, then the media, mod and prog actions side by
 * side.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.YU65
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KeyStruct
    {
        public byte mode;       //当键值为255的时候代表需要跳过当前键值
        public byte locked;     //客户是否锁定该按键
        public MediaKeyStruct media;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }
}
