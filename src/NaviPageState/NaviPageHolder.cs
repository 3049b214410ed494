/*
 * Holds one NaviPageCMD value behind a plain get/set property, with no change notification.
 */
using RenraDex.Keyboard.BraveRel_Max;

namespace NaviPageState;

internal class NaviPageHolder
{
	private NaviPageCMD naviPageCmd;

	public NaviPageCMD NaviPageCmd
	{
		get { return naviPageCmd; }
		set { naviPageCmd = value; }
	}
}
