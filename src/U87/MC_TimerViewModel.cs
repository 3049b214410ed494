/*
 * Keeps the timer mix-circle effect's speed, colour and custom-RGB flag in
 * NavigationViewModel.Instance.mixCircle.timer and exposes them for binding. OPEN creates the page
 * thread once, sets mre, picks the TIMER mode and enables the page. CLOSE resets mre and disables
 * it. PageThread_Proc copies the live values into one send-buffer row per call.
 */
namespace RenraDex.Keyboard.U87 {
	using Helpers;
	using System;
	using System.Windows;
	using System.Windows.Media;
	using static ObfuscatorRuntime.HiddenStrings;
	using static NavigationViewModel;

	public class MC_TimerViewModel : ViewModelBase {
		#region Singleton
		/// <summary>
		/// The instance is built on demand; setting it to null forces a rebuild on the next read.
		/// </summary>
		public static MC_TimerViewModel Instance {
			get {
				if (_instance == null) {
					_instance = new MC_TimerViewModel();
				}

				return _instance;
			}

			set {
				_instance = value;
			}
		}

		private static MC_TimerViewModel _instance;
		#endregion

		#region Properties
		/// <summary>
		/// Stored as a ushort: 65535 round-trips, while 65536 becomes 0. newTaskID is bumped only
		/// on a real change.
		/// </summary>
		public int TimerSpeed {
			get => NavigationViewModel.Instance.mixCircle.timer.speed1;

			set {
				if (NavigationViewModel.Instance.mixCircle.timer.speed1 != value) {
					NavigationViewModel.Instance.mixCircle.timer.speed1 = (ushort)value; newTaskID++;
				}
			}
		}

		/// <summary>
		/// The getter allocates a brush per call. The setter ignores alpha and writes all three
		/// bytes when any one differs.
		/// </summary>
		public SolidColorBrush TimerColor {
			get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.timer.r, NavigationViewModel.Instance.mixCircle.timer.g, NavigationViewModel.Instance.mixCircle.timer.b));

			set {
				if (NavigationViewModel.Instance.mixCircle.timer.r != value.Color.R || NavigationViewModel.Instance.mixCircle.timer.g != value.Color.G || NavigationViewModel.Instance.mixCircle.timer.b != value.Color.B) {
					NavigationViewModel.Instance.mixCircle.timer.r = value.Color.R;
					NavigationViewModel.Instance.mixCircle.timer.g = value.Color.G;
					NavigationViewModel.Instance.mixCircle.timer.b = value.Color.B;
					newTaskID++;
				}
			}
		}

		public byte IsCustomRGB {
			get => NavigationViewModel.Instance.mixCircle.timer.isCustomRGB;

			// Always bumps newTaskID, even if the same value is assigned.
			set {
				NavigationViewModel.Instance.mixCircle.timer.isCustomRGB = value;
				newTaskID++;                                }
		}
		#endregion

		public override void LoadedCmd_Execute(object parameter) {
			// Loading forwards the Get(16800) string through PageCmd into PageCmd_Execute.
			PageCmd.Execute(Get(16800));
		}

		public override bool PageCmd_CanExecute(object parameter) {
			return true;
		}

		public override void PageCmd_Execute(object parameter) {
			// A null, non-string or unknown parameter makes the cast or Enum.Parse throw; case is
			// ignored.
			switch ((MC_TimerPageCmd)Enum.Parse(typeof(MC_TimerPageCmd), (string)parameter, true)) {
				case MC_TimerPageCmd.OPEN:
					// Guarding on tPage means the thread is initialised once; reopening only sets
					// mre.
					if (tPage == null) {
						PageThreadInit(30);
					}
					mre.Set();
					NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.TIMER;
					newTaskID++;
					IsEnabled = true;
					break;
				case MC_TimerPageCmd.CLOSE:
					// CLOSE leaves MC_Mode and the stored settings untouched.
					mre.Reset();
					IsEnabled = false;
					break;
			}
		}

		public override void PageThread_Proc() {
			// With conn_index at -1, nothing is written.
			if (NavigationViewModel.Instance.conn_index != -1) {
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MC;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.TIMER;
				// Speed 1200 (0x04B0) is written as 0xB0 in byte 4 and 0x04 in byte 5.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(TimerSpeed);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(((UInt16)TimerSpeed) >> 8);
				// Byte 8 takes the flag, and bytes 9 to 11 take R, G, B, each from a freshly built
				// TimerColor brush.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = TimerColor.Color.R;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = TimerColor.Color.G;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = TimerColor.Color.B;
				// Advance and wrap: with writeAddr at 511, the next row used is 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
	}
}
