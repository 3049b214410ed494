/*
 * Declares one internal integer constant, RST, with the value 1.
 */
namespace MixTop {
	internal class MixTopConst
	{
		public const int RST = 1;
	}
}
