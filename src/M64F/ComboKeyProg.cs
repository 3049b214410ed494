/*
 * Holds a set of 32 combo slots with header fields, and the constructor fills every slot with an
 * empty ComboKey so no entry is null; M1_Path is a relative file name that starts with a
 * backslash.
 */
namespace RenraDex.Keyboard.M64F
{
    [System.Serializable]
    public class ComboKeyProg
    {
        public const string M1_Path = @"\KeyCbkM1.bin";
        public uint uid;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;

        public ComboKey[] key;
        public ComboKeyProg()
        {
			key = new ComboKey[32];
			for(int i = 0;i<32 ;i++)
			{
				key[i] = new ComboKey();
			}
        }
    } 



}
