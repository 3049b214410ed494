/*
 * Defines the internal command constant RST with the value 1.
 */
namespace RenraDex.Keyboard.ID68
{
    internal class CommandCode
    {
        public const int RST = 1;
    }
}
