/*
 * Backs the gradient page. GradientSpeed reads and writes speed1 of the shared gradient block in
 * NavigationViewModel.Instance.mix_buttom, and PageThread_Proc sends it in one slot of the current
 * connection's send ring. OPEN starts the page thread once, sets mre and switches MB_Mode to
 * GRADIENT; CLOSE resets mre.
 */
using System;

namespace RenraDex.Keyboard.BraveRel_Max
{
	public class MB_GradientViewModel : Helpers.ViewModelBase
	{
		public static MB_GradientViewModel Instance
		{
			get
			{
				if (MB_GradientViewModel.instance == null)
				{
					MB_GradientViewModel.instance = new MB_GradientViewModel();
				}
				return MB_GradientViewModel.instance;
			}
			set
			{
				MB_GradientViewModel.instance = value;
			}
		}

		/// <summary>
		/// The property is an int over a ushort field. The setter keeps only the low 16 bits, so
		/// 70000 is stored as 4464.
		/// </summary>
		public int GradientSpeed
		{
			get
			{
				return (int)NavigationViewModel.Instance.mix_buttom.gradient.speed1;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.gradient.speed1 != value)
				{
					NavigationViewModel.Instance.mix_buttom.gradient.speed1 = (ushort)value;
					this.newTaskID += 1;
				}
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
			// Unlike the equalizer page, CLOSE here also resets mre.
			switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true))
			{
			case MB_GradientPageCmd.OPEN:
				if (base.tPage == null)
				{
					base.PageThreadInit(30);
				}
				mre.Set();
				NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
				this.newTaskID += 1;
				this.IsEnabled = true;
				break;
			case MB_GradientPageCmd.CLOSE:
				mre.Reset();
				this.IsEnabled = false;
				break;
			}
		}

		public override void PageThread_Proc()
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;
				// Written little-endian: a speed of 300 (0x012C) gives byte 3 = 0x2C and byte 4 =
				// 0x01.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.GradientSpeed;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.GradientSpeed >> 8);
				// The ring index advances only after the slot is filled. The modulo wraps 511 back
				// to 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		public MB_GradientViewModel()
		{
		}

		private static MB_GradientViewModel instance;
	}
}
