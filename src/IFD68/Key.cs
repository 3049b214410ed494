using System;

namespace RenraDex.Keyboard.IFD68
{
    /// <summary>
    /// mod, prog and media start out null. Nothing in this class creates them.
    /// </summary>
    [Serializable]
    public class Key
    {
        public byte mode; // 键模式
        public byte locked;  // 锁定键

        public ModKey mod; // 非编程键设置, 鼠标
        public ProgKey prog; // 编程键设置
        public MediaKey media; // 多媒体键值
    }
}
