/*
 * Holds integer command code constants, with RST set to 1.
 */
namespace DeviceCodes
{
    class CommandCodes
    {
        public const int RST = 1;
    }
}
