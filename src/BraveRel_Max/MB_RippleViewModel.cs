/*
 * Backs the ripple page, which has no editable settings. OPEN starts the page thread once, sets
 * mre, switches MB_Mode to RIPPLE and increments newTaskID; CLOSE resets mre and clears IsEnabled.
 * While a connection is selected, PageThread_Proc writes a three-byte header into one slot of that
 * connection's send ring.
 */
using System;

namespace RenraDex.Keyboard.BraveRel_Max
{
	public class MB_RippleViewModel : Helpers.ViewModelBase
	{
		public static MB_RippleViewModel Instance
		{
			get
			{
				if (MB_RippleViewModel.instance == null)
				{
					MB_RippleViewModel.instance = new MB_RippleViewModel();
				}
				return MB_RippleViewModel.instance;
			}
			set
			{
				MB_RippleViewModel.instance = value;
			}
		}

		/// <summary>
		/// Always returns 1 and has no setter. PageThread_Proc does not send it.
		/// </summary>
		public int RippleSpeed
		{
			get
			{
				return 1;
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
			switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
			{
			case MB_RipplePageCmd.OPEN:
				if (base.tPage == null)
				{
					base.PageThreadInit(30);
				}
				mre.Set();
				NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
				this.newTaskID += 1;
				this.IsEnabled = true;
				break;
			case MB_RipplePageCmd.CLOSE:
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
				// Only bytes 0 to 2 of the slot are written. Later bytes keep whatever an earlier
				// write left in that slot.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 8;
				// The ring index advances after the header is written. The modulo wraps 511 back
				// to 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		public MB_RippleViewModel()
		{
		}

		private static MB_RippleViewModel instance;
	}
}
