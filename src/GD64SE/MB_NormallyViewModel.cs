/*
 * Backs the NORMALLY mode page through properties that read and write the normally settings held
 * on NavigationViewModel.Instance.mixButtom, and each change bumps newTaskID. OPEN starts the page
 * thread once, calls mre.Set, switches MB_Mode to NORMALLY and enables the page. CLOSE calls
 * mre.Reset and disables it. PageThread_Proc packs MB_Mode, the custom-color flag and the RGB
 * bytes into row writeAddr of the active connection's send buffer. It then advances writeAddr
 * modulo 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.GD64SE
{
	public class MB_NormallyViewModel : ViewModelBase
	{
		/// <summary>
		/// The single shared instance is created lazily on the first read of Instance, and
		/// assigning null makes the next read build a fresh one.
		/// </summary>
		private static MB_NormallyViewModel _instance = null;
		public static MB_NormallyViewModel Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MB_NormallyViewModel();
				}
				return _instance;
			}
			set
			{
				_instance = value;
			}
		}

		public SolidColorBrush NormallyColor
		{
			get
			{
				// Each read builds a new opaque brush (FromRgb sets alpha to 255), so changing the
				// returned brush never reaches the stored bytes; only assigning the property does.
				return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
			}
			set
			{
				// Only the RGB channels are compared, so a brush that differs only in alpha
				// changes nothing, leaves newTaskID alone and raises no notification.
				if ((NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R)
					|| (NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G)
					|| (NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B))
				{
					NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
					NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
					NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
					newTaskID++;
					RaisePropertyChanged("NormallyColor");
				}
			}
		}

		/// <summary>
		/// 是否自定义灯色
		/// </summary>
		public byte IsCustomRGB
		{
			get
			{
				return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
			}
			// Unlike NormallyColor, this setter has no equality check: every assignment bumps
			// newTaskID, even one with the same value, and no property change is raised.
			set
			{
				NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
				newTaskID++;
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
			MB_NormallyPageCmd pageCmd = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true);
			switch (pageCmd)
			{
				case MB_NormallyPageCmd.OPEN:
					if (tPage == null)
					{
						this.PageThreadInit(30);
					}
					this.mre.Set();
					NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
					newTaskID++;
					this.IsEnabled = true;
					break;
				case MB_NormallyPageCmd.CLOSE:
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
				data[row, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
				data[row, 7] = this.IsCustomRGB;
				data[row, 8] = this.NormallyColor.Color.R;
				data[row, 9] = this.NormallyColor.Color.G;
				data[row, 10] = this.NormallyColor.Color.B;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
	}
}
