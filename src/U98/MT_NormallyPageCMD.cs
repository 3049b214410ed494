/*
 * Page command codes with the same values as ModModePageCmd and MediaModePageCmd.
 */
namespace RenraDex.Keyboard.U98
{
	public enum MT_NormallyPageCMD
	{
		OPEN = 16,
		SAVE = 17,
		CANCEL = 18,
		CLOSE = 31
	}
}
