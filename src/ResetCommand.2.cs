/*
 * Defines the constant RST with value 1 in an otherwise empty internal class.
 */
namespace RenraDex.Keyboard
{
    internal class ResetCommand
    {
        public const int RST = 1;
        public ResetCommand() { }
    }
}
