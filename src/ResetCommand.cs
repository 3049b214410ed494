/*
 * Holds one integer constant, RST, set to 1.
 */
namespace RenraDex.Keyboard
{
    internal class ResetCommand
    {
        public const int RST = 1;
    }
}
