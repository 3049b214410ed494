/*
 * Declares internal command code constants; RST is the integer 1.
 */
namespace RenraDex.DriverInternals
{
	internal class CommandCodes
	{
		public const int RST = 1;
	}
}
