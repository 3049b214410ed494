namespace RenraDex.Keyboard.BraveRel
{
    /// <summary>
    /// mode selects whether mod or prog describes the key.
    /// </summary>
    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }
}
