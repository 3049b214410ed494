/*
 * Binds the star mix-circle effect's speed to NavigationViewModel.Instance.mixCircle.star. While
 * the page is open, it writes that speed with the STAR mode into the next row of the connected
 * device's send ring. OPEN creates the page thread once, sets mre and selects STAR; CLOSE resets
 * mre and disables the page.
 */
namespace RenraDex.Keyboard.U87 {
	using Helpers;
	using System;
	using System.Windows;
	using static ObfuscatorRuntime.HiddenStrings;
	using static NavigationViewModel;

	public class MC_StarViewModel : ViewModelBase {
		#region Singleton
		public static MC_StarViewModel Instance {
			get {
				if (_instance == null) {
					_instance = new MC_StarViewModel();
				}

				return _instance;
			}

			set {
				_instance = value;
			}
		}

		private static MC_StarViewModel _instance;
		#endregion

		#region Properties
		/// <summary>
		/// Backed by a ushort, so 65537 is stored as 1. newTaskID changes only for a different
		/// value.
		/// </summary>
		public int StarSpeed {
			get => NavigationViewModel.Instance.mixCircle.star.speed1;

			set {
				if (NavigationViewModel.Instance.mixCircle.star.speed1 != value) {
					NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value; newTaskID++;
				}
			}
		}
		#endregion

		public override void LoadedCmd_Execute(object parameter) {
			// Runs PageCmd with the Get(16800) string, which dispatches to PageCmd_Execute on
			// load.
			PageCmd.Execute(Get(16800));
		}

		public override bool PageCmd_CanExecute(object parameter) {
			return true;
		}

		public override void PageCmd_Execute(object parameter) {
			// Enum.Parse ignores case and throws for names outside MC_StarPageCmd.
			switch ((MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true)) {
				case MC_StarPageCmd.OPEN:
					// The thread is created only once per instance, while tPage is null.
					if (tPage == null) {
						PageThreadInit(30);
					}
					mre.Set();
					NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.STAR;
					newTaskID++;
					IsEnabled = true;
					break;
				case MC_StarPageCmd.CLOSE:
					mre.Reset();
					IsEnabled = false;
					break;
			}
		}

		public override void PageThread_Proc() {
			// Skipped entirely while conn_index is -1.
			if (NavigationViewModel.Instance.conn_index != -1) {
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MC;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.STAR;
				// Speed is written little-endian in bytes 4 and 5: 513 gives 0x01 and 0x02. No
				// colour bytes are written for this mode.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(((UInt16)StarSpeed) >> 8);
				// Wrapping at 512 keeps writeAddr between 0 and 511.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
	}
}
