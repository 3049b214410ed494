/*
 * Defines a single internal constant, RST, with value 1.
 */
namespace RenraDex.Keyboard.LT64
{
    class ME_SleepConfig
    {
        public const int RST = 0x01;
    }
}
