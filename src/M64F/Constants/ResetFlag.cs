/*
 * Defines one integer constant, RST, equal to 1, visible only within its own assembly.
 */
namespace RenraDex.Keyboard.M64F.Constants
{
    internal class ResetFlag
    {
        public const int RST = 1;
    }
}
