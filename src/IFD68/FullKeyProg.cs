using System;

namespace RenraDex.Keyboard.IFD68
{
    /// <summary>
    /// 5 rows by 14 columns, 70 keys in total. Each Key object is created, but its mod, prog and
    /// media stay null.
    /// </summary>
    [Serializable]
    public class FullKeyProg
    {
        public uint allStep; // 总发送
        public Key[,] key;

        public FullKeyProg()
        {
            key = new Key[5, 15];
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 15; j++)
                    key[i, j] = new Key();
        }
    }
}
