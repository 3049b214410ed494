/*
 * Page command codes; OPEN is computed from MixAttachPageCmd.SUB_CLOSE_OVER as 30 − 15 = 15, and
 * CLOSE is 31.
 */
namespace RenraDex.Keyboard.U98
{
	public enum MA_RipplePageCmd
	{
		OPEN = (int)MixAttachPageCmd.SUB_CLOSE_OVER - 15,
		CLOSE = 31
	}
}
