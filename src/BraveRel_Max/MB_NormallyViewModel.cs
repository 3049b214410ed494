/*
 * Backs the page for a fixed colour. NormallyColor and IsCustomRGB read and write the shared
 * normally block in NavigationViewModel.Instance.mix_buttom, and either one can increment
 * newTaskID. PageThread_Proc copies the flag and the three colour channels into one slot of the
 * current connection's send ring and advances its index. OPEN starts the page thread once, sets
 * mre and switches MB_Mode to NORMALLY; CLOSE resets mre.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.BraveRel_Max
{
	public class MB_NormallyViewModel : Helpers.ViewModelBase
	{
		public static MB_NormallyViewModel Instance
		{
			get
			{
				if (MB_NormallyViewModel.instance == null)
				{
					MB_NormallyViewModel.instance = new MB_NormallyViewModel();
				}
				return MB_NormallyViewModel.instance;
			}
			set
			{
				MB_NormallyViewModel.instance = value;
			}
		}

		/// <summary>
		/// The getter builds a new brush from the stored r, g and b on every read. The setter
		/// compares only the RGB channels, so a brush that differs just in alpha changes nothing,
		/// and alpha is never stored.
		/// </summary>
		public SolidColorBrush NormallyColor
		{
			get
			{
				return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_buttom.normally.r, NavigationViewModel.Instance.mix_buttom.normally.g, NavigationViewModel.Instance.mix_buttom.normally.b));
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.normally.r != value.Color.R || NavigationViewModel.Instance.mix_buttom.normally.g != value.Color.G || NavigationViewModel.Instance.mix_buttom.normally.b != value.Color.B)
				{
					NavigationViewModel.Instance.mix_buttom.normally.r = value.Color.R;
					NavigationViewModel.Instance.mix_buttom.normally.g = value.Color.G;
					NavigationViewModel.Instance.mix_buttom.normally.b = value.Color.B;
					this.newTaskID += 1;
					// The notification, named by a StringTable entry, is raised only when at least
					// one channel actually changed.
					base.NotifyPropertyChanged(StringTable.Get(20480 + 298));
				}
			}
		}

		/// <summary>
		/// Unlike the colour setter, this one has no equality check and increments newTaskID on
		/// every assignment.
		/// </summary>
		public byte IsCustomRGB
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.normally.isCustomRGB;
			}
			set
			{
				NavigationViewModel.Instance.mix_buttom.normally.isCustomRGB = value;
				this.newTaskID += 1;
			}
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			base.PageCmd.Execute(StringTable.Get(16768 + 32));
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}

		public override void PageCmd_Execute(object parameter)
		{
			switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
			{
			case MB_NormallyPageCmd.OPEN:
				if (base.tPage == null)
				{
					base.PageThreadInit(30);
				}
				mre.Set();
				NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
				this.newTaskID += 1;
				this.IsEnabled = true;
				break;
			case MB_NormallyPageCmd.CLOSE:
				mre.Reset();
				this.IsEnabled = false;
				break;
			}
		}

		public override void PageThread_Proc()
		{
			// Does nothing while conn_index is -1.
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
				// Byte 2 is this page's constant 2, not read from the shared MB_Mode.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
				// The flag goes into byte 7, and the red, green and blue channels go into bytes 8
				// to 10.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.IsCustomRGB;
				// Each read of NormallyColor builds a fresh brush, so the three channels come from
				// three separate reads of the shared r, g and b fields.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.NormallyColor.Color.R;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.NormallyColor.Color.G;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.NormallyColor.Color.B;
				// The ring index advances only after bytes 0, 1, 2 and 7 to 10 are set. The modulo
				// wraps it from 511 back to 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		public MB_NormallyViewModel()
		{
		}

		private static MB_NormallyViewModel instance;
	}
}
