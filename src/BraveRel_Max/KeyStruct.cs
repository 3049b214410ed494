namespace RenraDex.Keyboard.BraveRel_Max
{
    /// <summary>
    /// mode decides whether mod or prog is used.
    /// </summary>
    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }
}
