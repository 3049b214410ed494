/*
 * Holds a shared integer constant, RST, set to 0x01, for this namespace.
 */
namespace RenraDex.Keyboard.SK108
{
    class Constants
    {
        public const int RST = 0x01;
    }
}
