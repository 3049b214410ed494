/*
 * Backs the RIPPLE mode page and exposes the ripple speed stored in
 * NavigationViewModel.Instance.mixButtom.ripple. Opening starts the page thread only once, calls
 * mre.Set, switches MB_Mode to RIPPLE and bumps newTaskID. Closing calls mre.Reset and disables
 * the page. PageThread_Proc appends one row to the active connection's send buffer, holding
 * mixButtom.mode and the speed.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GD64SE
{
	public class MB_RippleViewModel : ViewModelBase
	{
		private static MB_RippleViewModel _instance = null;
		public static MB_RippleViewModel Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MB_RippleViewModel();
				}
				return _instance;
			}
			set
			{
				_instance = value;
			}
		}

		public int RippleSpeed
		{
			get
			{
				return NavigationViewModel.Instance.mixButtom.ripple.speed1;
			}
			set
			{
				if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
				{
					// The int is narrowed to ushort, so 70000 is stored as 4464. A later set of
					// 70000 still differs from the stored 4464, so it bumps newTaskID again.
					NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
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
			MB_RipplePageCmd pageCmd = (MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true);
			switch (pageCmd)
			{
				case MB_RipplePageCmd.OPEN:
					if (tPage == null)
					{
						this.PageThreadInit(30);
					}
					this.mre.Set();
					NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
					newTaskID++;
					this.IsEnabled = true;
					break;
				case MB_RipplePageCmd.CLOSE:
					this.mre.Reset();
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
				data[row, 0] = 0x08;
				data[row, 1] = 0x05;
				data[row, 2] = NavigationViewModel.Instance.mixButtom.mode;
				// The speed goes out low byte first: 300 (0x012C) writes 0x2C, then 0x01.
				data[row, 3] = (byte)this.RippleSpeed;
				data[row, 4] = (byte)(this.RippleSpeed >> 8);

				// writeAddr wraps after 512 rows, so a row written at 511 is followed by one at 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
	}
}
