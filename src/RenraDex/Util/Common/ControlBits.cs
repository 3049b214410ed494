/*
 * Holds a single bit-flag constant, RST, set in the lowest bit (value 1).
 */
namespace RenraDex.Util.Common
{
    internal class ControlBits
    {
        public const int RST = (1 << 0);
    }
}
