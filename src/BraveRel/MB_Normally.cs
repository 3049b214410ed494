/*
 * Page codes and the MB normally colour: a custom-RGB flag followed by R, G and B, four bytes.
 */
namespace RenraDex.Keyboard.BraveRel
{
    public enum MB_NormallyPageCmd
    {
        OPEN = 0x10,
        CLOSE = 0x1F,
    }

    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
}
