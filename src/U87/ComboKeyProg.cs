 /*
  * Bundles an id, a step total and a key count with 32 ComboKey slots, each created empty by the
  * constructor.
  */
 namespace RenraDex.Keyboard.U87 {
    [System.Serializable]
    public class ComboKeyProg {
        public uint uid;
        public ushort allStep;
        public byte nullA;
        public byte key_cnt;
        public ComboKey[] key;

        public ComboKeyProg() {
            key=new ComboKey[32];
            for(int i=0;i<32;++i) {
                key[i]=new ComboKey();
            }
        }
    }
}
