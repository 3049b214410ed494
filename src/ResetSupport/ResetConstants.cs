/*
 * Exposes a single compile-time constant, Reset, equal to 1.
 */
namespace ResetSupport;

internal class ResetConstants
{
	public const int Reset = 1;
}
