/*
 * Per-key state holding mode and locked bytes plus a Mod and a Prog setting.
 */
namespace RenraDex.Keyboard.BraveRel_Max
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
        /// Offset 4 of the struct, after step (0–1), isRoll (2) and nullA (3), which is report
        /// bytes 10–11 from a base of byte 6.
        /// </summary>
        public ushort rollDelay;
    }
}
