/*
 * Plain holder for a custom-RGB flag byte and red, green and blue bytes.
 */
namespace RenraDex.Keyboard.Pro64
{
    public class ME_Normal
    {
        public byte isCustomRGB;
        public byte r, g, b;
        public ME_Normal()
        {
        }
    }
}
