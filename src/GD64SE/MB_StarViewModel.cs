/*
 * Backs the STAR mode page with two settings, StarSpeed and StarCnt, stored in
 * NavigationViewModel.Instance.mixButtom.star. A change to either bumps newTaskID. OPEN starts the
 * page thread once, calls mre.Set, sets MB_Mode to STAR and enables the page. CLOSE calls
 * mre.Reset and disables it. PageThread_Proc writes mixButtom.mode and both values into the
 * current send-buffer row, then advances writeAddr modulo 512.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GD64SE
{
    public class MB_StarViewModel : ViewModelBase
    {
		private static MB_StarViewModel _instance = null;
		public static MB_StarViewModel Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MB_StarViewModel();
				}
				return _instance;
			}
			set
			{
				_instance = value;
			}
		}



		public int StarSpeed
		{
			get
			{
				return NavigationViewModel.Instance.mixButtom.star.speed1;
			}
			set
			{
				if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
				{
					NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
					newTaskID++;
				}
			}
		}


		public int StarCnt
		{
			get
			{
				// StarCnt has no field of its own: it reads and writes star.speed2 and is narrowed
				// to ushort on set, the same way StarSpeed is.
				return NavigationViewModel.Instance.mixButtom.star.speed2;
			}
			set
			{
				if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
				{
					NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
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
			MB_StarPageCmd pageCmd = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
			switch (pageCmd)
			{
				case MB_StarPageCmd.OPEN:
					if (tPage == null)
					{
						this.PageThreadInit(30);
					}
					this.mre.Set();
					NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
					newTaskID++;
					this.IsEnabled = true;
					break;
				case MB_StarPageCmd.CLOSE:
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
				// Both 16-bit values go out low byte first in columns 3 to 6. A speed of 300 gives
				// 0x2C, 0x01, and a count of 20 gives 0x14, 0x00.
				data[row, 3] = (byte)this.StarSpeed;
				data[row, 4] = (byte)(this.StarSpeed >> 8);
				data[row, 5] = (byte)this.StarCnt;
				data[row, 6] = (byte)(this.StarCnt >> 8);
				// When writeAddr reaches 512 the modulo wraps it back to 0, so rows are reused in
				// a ring.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
	}
}
