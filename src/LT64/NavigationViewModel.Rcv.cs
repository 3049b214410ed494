using System.Linq;
using USBLib;

namespace RenraDex.Keyboard.LT64
{
	/// <summary>
	/// The receive side of LT64's page (the handler LoadedCmd hands to UsbDevice): the fast-connect
	/// report marks the device connected; battery and Fn replies update their pages.
	/// </summary>
	public partial class NavigationViewModel
	{
		public void HidRcvProc(string dev_path, ref byte[] data)
		{
			byte[] fData = data.Skip(1).ToArray();
			if (fData[(int)INIT_INDEX.PACK_HEAD] == (byte)HEAD_CMD.FAST_CONN)
			{
				int index_conn = fastConnList.FindIndex(fc => fc.dev_path == dev_path);
				if (index_conn != -1)
				{
					fastConnList[index_conn].hidDev.ConnMode = UsbDevice.Mode.FAST_CONN;
				}
				return;
			}
			switch (fData[(int)INIT_INDEX.MASTER])
			{
				case (byte)MASTER_CMD.BAT:
					AboutViewModel.Instance.Bat_Level = fData[(int)BAT_CMD_INDEX.BAT_LEVEL].ToString();
					break;
				case (byte)MASTER_CMD.FN_OP:
					IsFnPressed = true;
					break;
				case (byte)MASTER_CMD.FN_ED:
					IsFnPressed = false;
					break;
			}
		}
	}
}
