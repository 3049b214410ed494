/*
 * Backs the STREAM mode page and exposes the stream speed held in
 * NavigationViewModel.Instance.mixButtom.stream, bumping newTaskID when it changes. Opening starts
 * the page thread once, calls mre.Set, sets MB_Mode to STREAM and enables the page. Closing calls
 * mre.Reset and disables the page. PageThread_Proc queues one row with mixButtom.mode and the
 * speed into the active connection's send buffer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GD64SE
{
    public class MB_StreamViewModel : ViewModelBase
    {
		private static MB_StreamViewModel _instance = null;
		public static MB_StreamViewModel Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MB_StreamViewModel();
				}
				return _instance;
			}
			set
			{
				_instance = value;
			}
		}

		public int StreamSpeed
		{
			get
			{
				return NavigationViewModel.Instance.mixButtom.stream.speed1;
			}
			set
			{
				if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
				{
					NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
					newTaskID++;
				}
			}
		}

		/// <summary>
		/// Loading the view goes through PageCmd with "OPEN", so the same thread start and mode
		/// switch run on load as on an explicit OPEN command.
		/// </summary>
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
			MB_StreamPageCmd pageCmd = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
			switch (pageCmd)
			{
				case MB_StreamPageCmd.OPEN:
					if (tPage == null)
					{
						this.PageThreadInit(30);
					}
					this.mre.Set();
					NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
					newTaskID++;
					this.IsEnabled = true;
					break;
				case MB_StreamPageCmd.CLOSE:
					this.mre.Reset();
					this.IsEnabled = false;
					break;
				default:
					break;
			}
		}


		public override void PageThread_Proc()
		{
			// When conn_index is -1, nothing is written and writeAddr stays where it is.
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				var data = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data;
				var row = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
				data[row, 0] = 0x08;
				data[row, 1] = 0x05;
				data[row, 2] = NavigationViewModel.Instance.mixButtom.mode;
				// Speeds above 255 need the high byte: 256 is written as 0x00, then 0x01.
				data[row, 3] = (byte)this.StreamSpeed;
				data[row, 4] = (byte)(this.StreamSpeed >> 8);

				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
	}
}
