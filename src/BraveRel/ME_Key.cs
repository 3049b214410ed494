/*
 * ME key layout: 8 bytes of lock, mode, padding and colour, then an 8-byte custom block, 16 bytes
 * in all.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum ME_OFFSET
    {
        INIT_STRUCT_OFFSET = 0x0C
    }

    public struct ME_KeyStruct
    {
        public byte locked;
        public byte mode;
        public byte nullA;
        public byte nullB;

        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;

        public ME_CustomStruct custom;
    }

    /// <summary>
    /// The fixed fields of a custom MixEnter key.
    /// </summary>
    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        /// <summary>
        /// Four bytes at offset 4 of the custom block, after isMulti, isRoll and the 16-bit step.
        /// </summary>
        public uint rollDelay;
    }
}
