/*
 * Page command codes; OPEN is computed from MixAttachPageCmd.SUB_CLOSE_OVER as 30 − 14 = 16, and
 * CLOSE is 31.
 */
namespace RenraDex.Keyboard.U98
{
	public enum MA_LaserPageCmd
	{
		OPEN = (int)MixAttachPageCmd.SUB_CLOSE_OVER - 14,
		CLOSE = 31
	}
}
