/*
 * Holds a custom-colour flag and its red, green and blue bytes.
 */
namespace RenraDex.Keyboard.Mix64
{
    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r, g, b;
        public ME_Normal() { }
    }
}
