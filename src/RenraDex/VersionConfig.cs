
/*
 * Holds one integer constant, RST, with the value 1.
 */
namespace RenraDex
{
    internal class VersionConfig
    {
        public const int RST = 1;
    }
}
