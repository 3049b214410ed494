/*
 * Holds a custom-colour flag and red, green and blue byte values.
 */
namespace RenraDex.Keyboard.LT64
{
    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
}
