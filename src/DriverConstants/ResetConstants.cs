/*
 * Defines one integer constant, RST, with the value 1.
 */
namespace DriverConstants
{
    class ResetConstants
    {
        public const int RST = 1;
    }
}
