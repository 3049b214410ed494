/*
 * One combo key entry, 68 bytes packed: active flag, mode, media action, five 32-bit trigger row
 * fields, then the mod and prog actions.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.YU65
{
    //用于传递一套步骤的结构体
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CBKStruct
    {
        public byte is_actived;               //是否激活
        public byte mode;       //键盘动作类型： 1 = MOD,2 = PROG, 3 = MEDIA

        public MediaKeyStruct media;

        //一次被触发的键盘事件个数
        public uint trig_key_row0;
        public uint trig_key_row1;
        public uint trig_key_row2;
        public uint trig_key_row3;
        public uint trig_key_row4;

        public ModeKeyStruct mod;
        public ProgKeyStruct prog;

    }
}
