/*
 * Key groups a mode byte, a lock byte and modifier, program and media settings, and FullKeyProg
 * owns a 5-by-4 grid of them.
 */
using System;

namespace RenraDex.Keyboard.Pro17
{
    /// <summary>
    /// 单个按键的数据
    /// 模式、定义、编程、状态
    /// </summary>
    [Serializable]
    public class Key
    {
        public byte mode;
        public byte locked;
        public ModKey mod;
        public ProgKey prog;
        public MediaKey media;
    }

    /// <summary>
    /// 保存全部按键信息
    /// </summary>
    [Serializable]
    public class FullKeyProg
    {
        // 5行4列
        public Key[,] key;
        public uint allStep;

        public FullKeyProg()
        {
            key = new Key[5, 4];
            for (int r = 0; r < 5; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    // Every cell gets its own Key up front, but the mod, prog and media objects
                    // inside it start null.
                    key[r, c] = new Key();
                }
            }
        }
    }
}
