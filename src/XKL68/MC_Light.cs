/*
 * Settings for one MC effect, eight bytes with no padding. The packet puts the two speeds at 4 and
 * 6, before the colour flag at 8, which is the reverse of this field order.
 */
namespace RenraDex.Keyboard.XKL68
{
    public struct MC_Light
    {
        public byte                          isCustomRGB;
        public byte                             r;
        public byte                             g;
        public byte                             b;
        public ushort                           speed1;
        public ushort                           speed2;
    }
}
