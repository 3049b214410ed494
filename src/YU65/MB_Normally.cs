/*
 * Colour flag and red, green and blue bytes for the MB normally effect.
 */
namespace RenraDex.Keyboard.YU65
{
    public struct MB_Normally
    {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }

}
