/*
 * Backs the WIND mode page and exposes the wind speed kept in
 * NavigationViewModel.Instance.mixButtom.wind, bumping newTaskID when it changes. OPEN starts the
 * page thread once, calls mre.Set, sets MB_Mode to WIND and enables the page. CLOSE calls
 * mre.Reset and disables the page. PageThread_Proc writes mixButtom.mode and the speed, low byte
 * first, into the next ring row of the connected device's send buffer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GD64SE
{
    public class MB_WindViewModel : ViewModelBase
    {
		private static MB_WindViewModel _instance = null;
		public static MB_WindViewModel Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MB_WindViewModel();
				}
				return _instance;
			}
			set
			{
				_instance = value;
			}
		}



		public int WindSpeed
		{
			get
			{
				return NavigationViewModel.Instance.mixButtom.wind.speed1;
			}
			set
			{
				if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
				{
					NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
					newTaskID++;
				}
			}
		}


		public override void LoadedCmd_Execute(object parameter)
		{
			PageCmd.Execute("OPEN");
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}


		public override void PageCmd_Execute(object parameter)
		{
			MB_WindPageCmd pageCmd = (MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true);
			switch (pageCmd)
			{
				case MB_WindPageCmd.OPEN:
					if (tPage == null)
					{
						this.PageThreadInit(30);
					}
					this.mre.Set();
					NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
					newTaskID++;
					this.IsEnabled = true;
					break;
				case MB_WindPageCmd.CLOSE:
					this.mre.Reset();
					// CLOSE leaves the thread and MB_Mode untouched. It only resets mre and clears
					// IsEnabled.
					this.IsEnabled = false;
					break;
				default:
					break;
			}

		}

		public override void PageThread_Proc()
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				var data = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data;
				var row = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
				// Columns 0 and 1 get the same fixed bytes as the other mode pages. Column 2 takes
				// mixButtom.mode, not MB_Mode.
				data[row, 0] = 0x08;
				data[row, 1] = 0x05;
				data[row, 2] = NavigationViewModel.Instance.mixButtom.mode;
				data[row, 3] = (byte)this.WindSpeed;
				data[row, 4] = (byte)(this.WindSpeed >> 8);

				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
	}
}
