/*
 * Holds driver flag constants, where RST, set to 1, is the only one.
 */
namespace RenraDex.Support
{
    internal class DriverFlags
    {
        public const int RST = 1;
    }
}
