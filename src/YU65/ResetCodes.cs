/*
 * Holds a single integer code constant, RST, equal to 1.
 */
namespace RenraDex.Keyboard.YU65
{
	internal class ResetCodes
	{
		public const int RST = 1;
	}
}
