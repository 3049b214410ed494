/*
 * Holds one internal integer constant, RST, whose value is 1.
 */
namespace RenraDex.Keyboard.M96F
{
    internal class CommandFlags
    {
        public const int RST = 1;
    }
}
