/*
 * Holds a fixed table of 32 combo key slots, each created empty, with a header uid, a step total
 * and a key_cnt count beside it.
 */
namespace RenraDex.Keyboard.U98
{
    [System.Serializable]
    public class ComboKeyProg
    {
        public uint uid; // 头部
        public ushort allStep; // 总步
        public byte nullA; // 空白
        public byte key_cnt; // 组合键数量
        public ComboKey[] key; // 组合键列表

        public ComboKeyProg()
        {
            this.key = new ComboKey[32];
            for (int i = 0; i < 32; i++)
            {
                this.key[i] = new ComboKey();
            }
        }
    }
}
