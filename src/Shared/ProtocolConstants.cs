/*
 * Holds a single integer protocol constant, ResetCode, set to 1.
 */
namespace Shared
{
    internal class ProtocolConstants
    {
        public const int ResetCode = 1;
    }
}
