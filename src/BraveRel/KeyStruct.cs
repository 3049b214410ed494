/*
 * Per-key state that carries both a Mod setting and a Prog setting, beside mode and locked bytes.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public struct KeyStruct
    {
        public byte mode;
        public byte locked;
        public ModeKeyStruct mod;
        public ProgKeyStruct prog;
    }

    /// <summary>
    /// KEY_PROG_INDEX.KEY_STEP..KEY_ROLL_DELAY of a Prog key.
    /// </summary>
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte nullA;
        /// <summary>
        /// With step at 0, isRoll at 2 and nullA at 3, this sits at 4, matching report bytes 10–11
        /// when the struct is laid from byte 6.
        /// </summary>
        public ushort rollDelay;
    }
}
