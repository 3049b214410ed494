/*
 * Page open and close codes, 16 and 31, for the MC_Apm gradient, reptile and stream pages.
 */
namespace RenraDex.Keyboard.GAS68
{
	public enum MC_ApmGradientPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_ApmReptilePageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}

	public enum MC_ApmStreamPageCmd
	{
		OPEN = 16,
		CLOSE = 31,
	}
}
