/*
 * Page codes and the four-byte MC normally colour: custom flag, then R, G and B.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MC_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public struct MC_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
}
